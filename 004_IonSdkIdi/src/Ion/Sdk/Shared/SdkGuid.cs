using System;

namespace Ion.Sdk.Shared
{
    /// <summary>
    /// Makes the GUID texts that the SDK's objects carry.
    /// </summary>
    internal static class SdkGuid
    {
        public static string Create()
        {
            return Create(36, true);
        }

        /// <summary>
        /// A new GUID text of the given length (32 without dashes, 36 with them), upper case when asked.
        /// </summary>
        public static string Create(int length, bool upperCase)
        {
            string text = Guid.NewGuid().ToString(length < 36 ? "N" : "D");
            text = text.Substring(0, Math.Min(length, text.Length));
            return upperCase ? text.ToUpperInvariant() : text;
        }

        /// <summary>
        /// The GUID the text holds, in the upper-case form; a new GUID when the text holds none.
        /// </summary>
        public static string Create(string text)
        {
            return Guid.TryParse(text, out var guid) ? guid.ToString("D").ToUpperInvariant() : Create();
        }
    }
}
