/*
 * Removes every carriage return and line feed from a string, so "A\r\nB" becomes "AB".
 */
namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal static class CrcHelper
    {
        public static string ClearNewLines(this string value)
        {
            return value.Replace("\r", "").Replace("\n", "");
        }
    }
}
