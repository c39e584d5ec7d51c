using System;
using System.Globalization;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// The converter for string to DateTime.
    /// </summary>
    internal sealed class StringToDateTimeConverter : ValueConverter
    {
        /// <summary>
        /// Convert from source value to target value.
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <returns>Target value</returns>
        public override object Convert(object value, Type targetType, params object[] contexts)
        {
            if (value == null)
                return null;

            var text = value.ToString();
            // Tries the compact pattern first, then the one with a space after each dot, as in
            // "05. 03. 2024 14:07:09".
            if (DateTime.TryParseExact(text, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime result))
                return result;

            if (DateTime.TryParseExact(text, "dd. MM. yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result))
                return result;

            // Unparsable text gives DateTime.MinValue rather than null or an error, even when the
            // target is DateTime?.
            return default(DateTime);
        }

        /// <summary>
        /// Convert from target value back to source value.
        /// </summary>
        /// <param name="value">Target value</param>
        /// <returns>Source value</returns>
        public override object ConvertBack(object value)
        {
            // Formats with the same pattern Convert reads first, so a value survives a round trip
            // to whole seconds.
            if (value is DateTime)
                return ((DateTime)value).ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            return value?.ToString();
        }
    }
}
