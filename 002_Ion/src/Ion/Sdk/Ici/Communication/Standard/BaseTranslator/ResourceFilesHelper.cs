namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    /// <summary>
    /// Names of the embedded resources the legacy translators load (matched by suffix).
    /// </summary>
    internal static class ResourceFilesHelper
    {
        public const string cismain_IizTranslation = "cismain_IizTranslation.xml";
    }
}
