namespace Ion.Sdk.Idi;

/// <summary>
/// Adds the database ID to a command parameter that also carries text properties.
/// </summary>
internal interface IAutoSequenceCommandParameterData : IAutoSequenceCommandParameter, ITextProperty
{
	/// <summary>
	/// Gets the database ID of this command parameter.
	/// </summary>
	int Id
	{
		get;
	}
}
