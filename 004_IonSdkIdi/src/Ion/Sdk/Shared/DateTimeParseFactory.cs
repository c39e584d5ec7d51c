/*
 * Parses day-first date texts against three exact invariant-culture formats and takes the result
 * as local time. TryParseDateTimeExact returns false on null or unmatched text, while
 * ParseDateTimeExact throws.
 */
using System;
using System.Globalization;

namespace Ion.Sdk.Shared
{
    /// <summary>
    /// Reads the date texts of projects and instruments, which are written day first.
    /// </summary>
    internal static class DateTimeParseFactory
    {
        public const string TryParseDateTimeExactFormat = "dd.MM.yyyy HH:mm:ss";

        /// <summary>
        /// A bare date gives midnight, and a time written directly after the date with no space is
        /// also read.
        /// </summary>
        private static readonly string[] Formats = { TryParseDateTimeExactFormat, "dd.MM.yyyyHH:mm:ss", "dd.MM.yyyy" };

        public static bool TryParseDateTimeExact(string text, out DateTime dateTime)
        {
            return DateTime.TryParseExact(text?.Trim(), Formats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dateTime);
        }

        public static DateTime ParseDateTimeExact(string text)
        {
            return DateTime.ParseExact(text.Trim(), Formats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
        }
    }
}
