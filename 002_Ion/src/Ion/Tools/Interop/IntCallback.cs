using System.Runtime.InteropServices;

namespace Ion.Tools.Interop
{
    /// <summary>
    /// The progress callback the native project converter calls with a percentage.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void IntCallback(int value);
}
