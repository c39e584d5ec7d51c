using System;
using System.Reflection;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// The converter for string to Enum.
    /// </summary>
    internal sealed class StringToEnumConverter : ValueConverter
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

            // With no target type there is no enum to search, so the value passes through
            // unchanged.
            if (targetType == default)
                return value;

            var realType = targetType;
            // A nullable enum target is unwrapped so its underlying enum's members can be listed.
            if (IsNullable(realType))
                realType = Nullable.GetUnderlyingType(targetType);

            return FindValue(realType, value.ToString());
        }

        /// <summary>
        /// Convert from target value back to source value.
        /// </summary>
        /// <param name="value">Target value</param>
        /// <returns>Source value</returns>
        public override object ConvertBack(object value)
        {
            // Throws on a null value, unlike the null checks in Convert.
            return value.ToString();
        }

        private bool IsNullable(Type type)
        {
            var typeInfo = type.GetTypeInfo();
            return typeInfo.IsGenericType && typeInfo.GetGenericTypeDefinition() == typeof(Nullable<>);
        }

        /// <summary>
        /// Matches member names ignoring case; numeric text such as "2" is not matched and gives
        /// null. With several names for one value, the member name ToString returns is compared.
        /// </summary>
        private object FindValue(Type enumType, string text)
        {
            var values = Enum.GetValues(enumType);
            for (int i = 0; i < values.Length; i++)
            {
                object enumValue = values.GetValue(i);
                if (String.Compare(enumValue.ToString(), text, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return enumValue;
                }
            }

            return null;
        }
    }
}
