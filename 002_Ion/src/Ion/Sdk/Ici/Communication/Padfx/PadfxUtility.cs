/*
 * Holds the Padfx file extension constant, written with its leading dot.
 */
namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static class PadfxUtility
    {
        public static class Information
        {
            public const string PADFX_FILE_EXTENSION_TEXT = ".ppp";
        }
    }
}
