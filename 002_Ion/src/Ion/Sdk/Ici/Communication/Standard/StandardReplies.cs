// The lines that end a textual (standard) reply. The first commit names them but does not hold their
// spellings: each terminator is "END", or "END <code>" with the code that StandardTools reads from it.
namespace ICS.STANDARD.COM.CTYPE3
{
    internal static class RESULT
    {
        internal const string END = "END";
        internal const string END_OK = "END 0";
        internal const string END_ERROR = "END 1";
        internal const string END_BREAK = "END 2";
        internal const string END_STOP = "END 3";
    }
}
