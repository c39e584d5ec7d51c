namespace Ion.Sdk.Idi;

/// <summary>
/// Exposes only the group name; the contract itself offers no editing members.
/// </summary>
public interface IEditableAutoSequenceGroup
{
	/// <summary>
	/// Gets the name of the auto-sequence group.
	/// </summary>
	string Name
	{
		get;
	}
}
