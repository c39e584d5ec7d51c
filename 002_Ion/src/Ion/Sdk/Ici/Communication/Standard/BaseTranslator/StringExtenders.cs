using System;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    /// <summary>
    /// Various String extensions
    /// </summary>
    static class StringExtenders
    {
        /// <summary>
        /// Determines whether the specified object is null or empty.
        /// </summary>
        /// <param name="strIn">string</param>
        public static bool IsObjNullOrEmpty(this object strIn)
        {
            return (string.IsNullOrEmpty(strIn != null ? strIn.ToString() : null));

        }

        /// <summary>
        /// Trims from the start only if the string starts with trimString.
        /// </summary>
        public static string TrimStartOnEq(this string target, string trimString)
        {
            if (target.StartsWith(trimString))
            {
                return target.Substring(trimString.Length, target.Length - trimString.Length);
            }
            return target;
        }
    }
}
