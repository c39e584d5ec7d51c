namespace Ion.Sdk.Idi;

/// <summary>
/// Interface for any object returned from an info repository.
/// </summary>
public interface IInfoObject<out TInfo> : IInfoObject
{
	/// <summary>
	/// Covariant, so an IInfoObject of a derived type can be used where one of its base type is
	/// expected.
	/// </summary>
	TInfo Info
	{
		get;
	}
}
