/*
 * Extracts parts of a Value. The first signed decimal number is taken from its default-language
 * text. The unit and unit prefix are parsed from its key by NumberWithUnitValueData. Each has a
 * synchronous and an awaitable form.
 */
using Ion.Sdk.Ddr;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public static class ValueExtensions
    {
        /// <summary>
        /// Matches an optional sign, digits, then an optional fraction. For example, "-12.5 kV"
        /// gives "-12.5", and ".5" gives "5" because digits must come before the dot.
        /// </summary>
        static Regex valueRegex = new Regex(@"([-+]?\d+(?:\.\d+)?)", RegexOptions.Compiled);

        public static string GetNumericPart(this Value value)
        {
            // A null value becomes empty text, so the method returns an empty string instead of
            // throwing.
            var valueString = value?.GetText(Configuration.DefaultLanguage) ?? string.Empty;
            var match = valueRegex.Match(valueString);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return string.Empty;
        }

        public static async Task<string> GetNumericPartAsync(this Value value)
        {
            var language = await Configuration.GetDefaultLanguageAsync();
            // For a null value, a completed empty-string task keeps the await valid, and null text
            // also becomes empty.
            var valueString = await (value?.GetTextAsync(language) ?? Task.FromResult(string.Empty)) ?? string.Empty;
            var match = valueRegex.Match(valueString);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }

            return string.Empty;
        }

        public static IUnitInfo GetUnitInfo(this Value value)
        {
            var info = NumberWithUnitValueData.From(value?.GetKey() ?? string.Empty);
            // Returns null when the key does not parse as a valid number-with-unit.
            return info.IsValid ? info.UnitInfo : null;
        }

        public static async Task<IUnitInfo> GetUnitInfoAsync(this Value value)
        {
            var info = await NumberWithUnitValueData.FromAsync(value?.GetKey() ?? string.Empty);
            return info.UnitInfo;
        }

        public static IUnitPrefixInfo GetUnitPrefixInfo(this Value value)
        {
            var info = NumberWithUnitValueData.From(value?.GetKey() ?? string.Empty);
            return info.IsValid ? info.UnitPrefixInfo : null;
        }

        public static async Task<IUnitPrefixInfo> GetUnitPrefixInfoAsync(this Value value)
        {
            var info = await NumberWithUnitValueData.FromAsync(value?.GetKey() ?? string.Empty);
            return info.IsValid ? info.UnitPrefixInfo : null;
        }
    }
}
