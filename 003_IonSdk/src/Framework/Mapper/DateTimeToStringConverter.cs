using System;
using System.Globalization;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// The converter for DateTime to string.
    /// </summary>
    internal sealed class DateTimeToStringConverter : ValueConverter
    {
        /// <summary>
        /// Convert from source value to target value.
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <returns>Target value</returns>
        public override object Convert(object value, Type targetType, params object[] contexts)
        {
            // A null DateTime? becomes an empty string, not null.
            if (value == null)
                return string.Empty;

            if (value is DateTime)
            {
                // Fixed pattern, so for example 5 March 2024 14:07:09 gives "05.03.2024 14:07:09"
                // whatever the current culture.
                return ((DateTime)value).ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }

            return value?.ToString();
        }

        /// <summary>
        /// Convert from target value back to source value.
        /// </summary>
        /// <param name="value">Target value</param>
        /// <returns>Source value</returns>
        public override object ConvertBack(object value)
        {
            // Accepts the pattern with or without a space after each dot; text matching neither,
            // and any non-string, is returned unchanged.
            var str = value as string;
            if (!string.IsNullOrEmpty(str))
            {
                DateTime result;
                if (DateTime.TryParseExact(str, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result))
                    return result;

                if (DateTime.TryParseExact(str, "dd. MM. yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out result))
                    return result;
            }

            return value;
        }
    }
}
