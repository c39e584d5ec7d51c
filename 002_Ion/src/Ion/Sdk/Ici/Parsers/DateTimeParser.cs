using System;
using System.Globalization;


namespace Ion.Sdk.Ici.Parsers
{
    public static partial class DateTimeParser
    {
        static readonly string[] TIMESTAMP_FORMATS =
        {
            // ISO-8601 (Date/Time, Zulu)
            "yyyyMMddTHHmmssZ",
        };

        /// <summary>
        /// Parse known timestamp formats into a DateTime. 
        /// 
        /// Note: Values will be treated as UTC while generating an output timestamp.
        /// </summary>
        /// <param name="text">Text to be parsed</param>
        /// <param name="formats">(Optional) Override default timestamp formats</param>
        /// <param name="provider">
        /// (Optional) Override default "invariant" culture (e.g., language and voice strings). The
        /// separate `DateTimeStyles.AssumeLocal` is what establishes the UTC connection.
        /// </param>
        /// <param name="styles">
        /// (Optional) Override the default "AssumeLocal" parsing mode which incorporates the local
        /// timezone that the code would have been built in. We do _not_ want that timezone baggage
        /// when encountering UTC timestamps, because we want the epoch value to remain consistent,
        /// no matter where the code runs. When output needs to be provided as a local timestamp
        /// (e.g., when designing test files), only "infill" into the plain timestamp.
        /// </param>
        /// 
        /// <returns>A parsed DateTime value; `null` if the elements could not be processed.</returns>
        public static DateTime? TryParse(
            string text,
            string[] formats = null,
            IFormatProvider provider = null,
            DateTimeStyles styles = DateTimeStyles.AssumeLocal)
        {
            string finalText = StripDecorations(text);

            // Allow custom formats to take precedence over the default set.
            var finalFormats = formats ?? TIMESTAMP_FORMATS;

            // Avoid extra parsing when the caller may already have a reasonable culture available.
            if(provider == null)
            {
                provider = CultureInfo.InvariantCulture;
            }

            if(DateTime.TryParseExact(finalText, finalFormats, provider, styles, out DateTime result))
            {
                return result;
            }

            return null;
        }

        private static string StripDecorations(string text)
        {
            // Strip any leading `[DateTime]::` Powershell pre-amble. Remove any single/double quotes around
            // the text, in case an infill provided an overt `"$("options[1]")"` instead of a plain
            // string. Remove any single/double quotes inside of the text, in case an infill provided a
            // plain `$("options[1]")` which resolved to "'20220729T143602Z'".
            return text
                .Replace(PS_DATETIME_PREFIX_STR, "")
                .Replace(SINGLE_QUOTE_STR, "")
                .Replace(AMBIGUOUS_QUOTE_STR, "")
                .Replace(HTML_SINGLE_QUOTE_STR, "")
                .Replace(HTML_DOUBLE_QUOTE_STR, "")
                .Replace(HTML_DOUBLE_QUOTE_STR, "")
                .Trim();
        }
    }
}
