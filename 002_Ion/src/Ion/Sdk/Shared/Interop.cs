using System.Runtime.InteropServices;
using Ion.Tools.Interop;

namespace Ion.Sdk.Shared
{
    /// <summary>
    /// The entry points of the native project converter (cp_win) that <see cref="XmlConvertInterop"/> calls.
    /// The native library is not part of this project: it is found by the runtime's own probing, or the call fails.
    /// </summary>
    internal static class Interop
    {
        /// <summary>
        /// Nothing to prepare: the runtime resolves cp_win on the first call.
        /// </summary>
        internal static void Setup()
        {
        }

        internal static class Api
        {
            [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            internal static extern int XmlConvert_BinToXml(string inBin, string outXmlFormatVersion, byte outBinFormatVersion, IntCallback callback);

            [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
            internal static extern int XmlConvert_XmlToBin(string inXml, string inXmlFragment, string inBinContext, string outBinFormatVersion, byte flags, bool generateFragmentInfo, IntCallback callback);

            [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool XmlConvert_CanConvertToBin(byte binFormatVersion);

            [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool XmlConvert_CanConvertToXml(byte xmlFormatVersion);

            [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl)]
            internal static extern byte XmlConvert_GetLatestSupportedBinFormatVersion(bool fragmentVersion);

            [DllImport("cp_win", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            internal static extern bool Measurement_RequiresConfigurator(int measurementId);
        }
    }
}
