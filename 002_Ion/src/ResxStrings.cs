// Resource strings the first commit names from the global namespace but holds no resx for.
internal static class UtilityResx
{
    internal const string OperationFailedWithErrorNumber = "The operation failed with error number {0}.";
}

internal static class Strings
{
    internal const string IPP_CouldNotGetCurrentParameters = "Could not get the instrument's current parameters (error {0}).";
}

internal static class OsaDirectoryPaths
{
    /// <summary>
    /// The instrument's user-data root (the logs workers read "__MOS__\config").
    /// </summary>
    internal const string RootUserAppDataPath = "__MOS__";
}
