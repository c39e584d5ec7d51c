namespace Ion.Sdk.Idi;

/// <summary>
/// Interface for any object returned from an info repository.
/// </summary>
public interface IInfoObject
{
	/// <summary>
	/// Get the info object
	/// </summary>
	object GetInfo();
}
