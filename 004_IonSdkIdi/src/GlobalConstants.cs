namespace Ion.Sdk.Idi;

/// <summary>
/// Global application constants.
/// </summary>
public static class GlobalConstants
{
	/// <summary>
	/// The text to be stored in the creator metadata, if any, when writing autosequence and structure file.
	/// </summary>
	public const string FILE_CREATOR_TEXT = "SDK";

	/// <summary>
	/// The text to be stored in the owner metadata, if any, when writing autosequence and structure file.
	/// </summary>
	public const string FILE_OWNER_TEXT = "ELSALIX";
}
