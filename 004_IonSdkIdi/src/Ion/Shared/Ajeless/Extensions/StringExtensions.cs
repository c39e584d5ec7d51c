namespace Ion.Shared.Ajeless.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// The text with its first letter in lower case, e.g. "TestOptimization" gives "testOptimization".
        /// </summary>
        public static string LowerCamelCase(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToLowerInvariant(text[0]) + text.Substring(1);
        }
    }
}
