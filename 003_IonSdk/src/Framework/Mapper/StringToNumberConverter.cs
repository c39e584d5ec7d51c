using System;
using System.Globalization;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// The converter for string to number (e.g. int and double).
    /// </summary>
    internal sealed class StringToNumberConverter : ValueConverter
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
            // Each branch checks the target type and tries its parse; a failed parse falls through
            // and reaches the final return.
            if (targetType == typeof(byte) && byte.TryParse(text, out byte resByte))
                return resByte;

            // Integer parsing uses the current culture and default styles, while double and
            // decimal below use the invariant culture with any style.
            if (targetType == typeof(int) && int.TryParse(text, out int resInt))
                return resInt;

            if (targetType == typeof(long) && long.TryParse(text, out long resLong))
                return resLong;

            // NumberStyles.Any with the invariant culture reads "1,234.5" as 1234.5, with the
            // comma as a group separator.
            if (targetType == typeof(double) && double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out double resDouble))
                return resDouble;

            if (targetType == typeof(decimal) && decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal resDecimal))
                return resDecimal;

            // Unparsable text or an unregistered target type gives back the original value, not a
            // default number.
            return value;
        }

        /// <summary>
        /// Convert from target value back to source value.
        /// </summary>
        /// <param name="value">Target value</param>
        /// <returns>Source value</returns>
        public override object ConvertBack(object value)
        {
            // Throws on a null value.
            return value.ToString();
        }
    }
}
