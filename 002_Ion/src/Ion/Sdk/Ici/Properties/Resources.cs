namespace Ion.Sdk.Ici.Properties
{
    /// <summary>
    /// The library's resource strings (the first commit names them but holds no resx).
    /// </summary>
    internal static class Resources
    {
        internal const string Com_CommandOpenFileRet_Failed = "Opening the file on the instrument failed.";
        internal const string Com_CommandWriteFile_Failed = "Writing the file to the instrument failed.";

        /// <summary>
        /// The text a valid licence carries is not known: left null, so no licence is taken as valid.
        /// </summary>
        internal const string Com_NamePartOfCorrectLicense = null;

        /// <summary>
        /// The version gate the older custom-list worker compares against ("1.7").
        /// </summary>
        internal const string MIN_CUSTOM_LIST_IPP_PROTOCOL = "1.7";
        internal const string ERROR_MISSING_CUSTOMLIST = "The instrument's protocol version does not support custom lists.";
        internal const string ERROR_CUSTOMLIST_DOWNLOAD = "Downloading the custom list failed (error {0}).";
    }
}

namespace Ion.Sdk.Ici
{
    internal static class ConstStrings
    {
        /// <summary>
        /// The marker the licence upload strips from a key; its text is not known, so the name stands for it.
        /// </summary>
        internal const string SDK_UNREGISTERED_LICENSE_VERSION = nameof(SDK_UNREGISTERED_LICENSE_VERSION);
    }
}
