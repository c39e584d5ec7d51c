using System;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// The converter for string to boolean.
    /// </summary>
    internal sealed class StringToBooleanConverter : ValueConverter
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

            // Only "true" in any letter case gives true; every other text, including "1" or "yes",
            // gives false.
            return value.ToString().ToLower() == "true";
        }

        /// <summary>
        /// Convert from target value back to source value.
        /// </summary>
        /// <param name="value">Target value</param>
        /// <returns>Source value</returns>
        public override object ConvertBack(object value)
        {
            if (value == null)
                return null;

            // Produces bool's own text, "True" or "False", which Convert reads back as the same
            // value.
            return value.ToString();
        }
    }
}
