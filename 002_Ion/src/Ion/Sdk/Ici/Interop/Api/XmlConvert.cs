/*
 * Wraps the native conversion between a binary project directory format and XML, plus queries on
 * which binary format versions the native library handles. A conversion that returns a non-zero
 * native code is logged and rethrown as XmlConvertException; capability checks log their result at
 * debug level.
 */
using System.Runtime.InteropServices;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Logging;
using Ion.Sdk.Shared;
using Ion.Tools.Interop;


namespace Ion.Sdk.Ici.Interop.Api
{
    internal static class XmlConvert
    {
        /// <summary>
        /// The runtime runs this once before any static member is used, so the shared interop setup
        /// precedes every native call made through this class.
        /// </summary>
        static XmlConvert()
        {
            Ion.Sdk.Shared.Interop.Setup();
        }

        /// <summary>
        /// Paths are marshalled as ANSI strings; the callback receives progress values.
        /// </summary>
        [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl, EntryPoint = "XmlConvert_BinToXml", CharSet = CharSet.Ansi)]
        private static extern int XmlConvert_BinToXml(string binDirPath, string xmlDirPath, byte binFormatVersion, IntCallback onProgressChange);

        [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl, EntryPoint = "XmlConvert_XmlToBin")]
        private static extern int XmlConvert_XmlToBin(string xmlDirPath, string binDirPath, string instrumentFirmwareBuildVersion, string instrumentFirmwareFullVersion, byte instrumentBinFormatVersion, bool isCrcCheck, IntCallback onProgressChange);

        /// <summary>
        /// I1 marshalling reads a one-byte native bool instead of the default four-byte BOOL.
        /// </summary>
        [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool XmlConvert_CanConvertToBin(byte instrumentBinFormatVersion);

        [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool XmlConvert_CanConvertToXml(byte instrumentBinFormatVersion);

        [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl)]
        public static extern byte XmlConvert_GetLatestSupportedBinFormatVersion(bool includeBeta);

        /// <summary>
        /// A no-op callback replaces null so the native side always gets a delegate. Zero means
        /// success; any other code is logged with the format version and thrown.
        /// </summary>
        public static void BinToXml(string binSourceDir, string xmlTargetDir, byte instrumentBinFormatVersion, IntCallback onProgressChange = null)
        {
            var callback = onProgressChange ?? (value => { });
            var result = XmlConvert_BinToXml(binSourceDir, xmlTargetDir, instrumentBinFormatVersion, callback);
            if(result != 0)
            {
                logger.ForContextMember(typeof(XmlConvert), nameof(BinToXml)).Error("Failed to convert bin to xml (error = {result}; Bin version = {binVersion})", result, instrumentBinFormatVersion);
                throw new XmlConvertException(result);
            }
        }

        /// <summary>
        /// Same pattern; the firmware versions and CRC flag pass through, and the log adds the full
        /// firmware version.
        /// </summary>
        public static void XmlToBin(string xmlSourceDir, string binTargetDir, string instrumentFirmwareBuildVersion, string instrumentFirmwareFullVersion, byte instrumentBinFormatVersion, bool isCrcCheck, IntCallback OnProgressChange = null)
        {
            var callback = OnProgressChange ?? (value => { });
            var result = XmlConvert_XmlToBin(xmlSourceDir, binTargetDir, instrumentFirmwareBuildVersion, instrumentFirmwareFullVersion, instrumentBinFormatVersion, isCrcCheck, callback);
            if(result != 0)
            {
                logger.ForContextMember(typeof(XmlConvert), nameof(XmlToBin)).Error("Failed to convert xml to bin (error = {result}; FW version = {fwVersion}; Bin version = {binVersion})", result, instrumentFirmwareFullVersion, instrumentBinFormatVersion);
                throw new XmlConvertException(result);
            }
        }

        public static bool CanConvertToXml(byte instrumentBinFormatVersion)
        {
            var result = XmlConvert_CanConvertToXml(instrumentBinFormatVersion);
            logger.Debug("{member} ({binVersion}) => {result}", nameof(CanConvertToXml), instrumentBinFormatVersion, result);
            return result;
        }

        public static bool CanConvertToBin(byte instrumentBinFormatVersion)
        {
            var result = XmlConvert_CanConvertToBin(instrumentBinFormatVersion);
            logger.Debug("{member} ({binVersion}) => {result}", nameof(CanConvertToBin), instrumentBinFormatVersion, result);
            return result;
        }

        /// <summary>
        /// Passes false, so beta formats are not counted.
        /// </summary>
        public static byte GetLatestSupportedBinFormatVersion()
        {
            var result = XmlConvert_GetLatestSupportedBinFormatVersion(false);
            return result;

        }

        /// <summary>
        /// As a static field initializer it is created before the static constructor body runs.
        /// </summary>
        private static readonly Serilog.ILogger logger = new Logger().ForContext(typeof(XmlConvert));
    }
}
