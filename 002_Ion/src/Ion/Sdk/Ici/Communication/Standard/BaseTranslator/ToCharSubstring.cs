using System;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    /// <summary>
    /// <para>SubstringToChars - given a string, via toChar will find the position of the char and return a substring from the start of the string up to the position of the char</para>
    /// <para>SubstringFromChar - given a string, via toChar will find the position of the char and return the substring that follows the char</para>
    /// </summary>
    static class ToCharSubstring
    {
        public static string SubstringToChars(this string str, string toChar, bool keepChar = false)
        {
            int atChar = str.IndexOf(toChar);
            if (atChar > 0)
                return keepChar ? str.Substring(0, atChar + 1) : str.Substring(0, atChar);
            else
                return string.Empty;
        }

        public static string SubstringFromChar(this string str, string toChar, bool keepChar = false)
        {
            int atChar = str.IndexOf(toChar);
            if (atChar > 0)
                return keepChar ? str.Substring(atChar, str.Length - atChar) : str.Substring(atChar + 1, str.Length - atChar - 1);
            else
                return string.Empty;
        }
    }
}
