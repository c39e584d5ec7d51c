namespace Ion.Sdk.Idi;

/// <summary>
/// Any generic object property that belongs to an auto-sequence object, including autosequence itself
/// </summary>
internal interface IAutoSequencePropertyData : IAutoSequenceProperty, ITextProperty
{
	/// <summary>
	/// Gets the name of the type of object that the property belongs to (or one of its bases)
	/// </summary>
	string TypeName
	{
		// May name a base type rather than the concrete type, so matching must allow for that.
		get;
	}
}
