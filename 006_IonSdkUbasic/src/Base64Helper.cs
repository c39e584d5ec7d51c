// Stand-in: the original Base64Helper hides the names of functions and parameters; those names stay
// hidden, so no decoder is written. FromBase64String hands the text back as written.
namespace Ion.Sdk.Ubasic
{
    internal static class Base64Helper
    {
        public static string FromBase64String(string text)
        {
            return text;
        }
    }
}
