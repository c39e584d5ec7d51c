using System;
using System.Collections.Generic;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// Allows user to provide custom conversion methods from/to certain types.
    /// </summary>
    internal class Context
    {
        /// <summary>
        /// Keyed first by source type, then by target type, so each source and target pair holds at
        /// most one converter.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<Type, ValueConverter>> convertersBySourceType = new Dictionary<Type, Dictionary<Type, ValueConverter>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Context"/> class.
        /// </summary>
        public Context()
        {
            // One number converter instance serves all five numeric targets because it picks the
            // parse method from the requested target type.
            var next = new StringToNumberConverter();
            Add<string, byte>(next);
            Add<string, int>(next);
            Add<string, double>(next);
            Add<string, decimal>(next);
            Add<string, long>(next);

            Add<string, bool>(new StringToBooleanConverter());
            // Registered under System.Enum itself, so a lookup with a concrete enum type will not
            // match this entry through GetConverter.
            Add<string, Enum>(new StringToEnumConverter());

            var toDateTimeConverter = new StringToDateTimeConverter();
            Add<string, DateTime>(toDateTimeConverter);
            // DateTime and DateTime? are separate keys, so each needs its own registration even
            // though they share one converter.
            Add<string, DateTime?>(toDateTimeConverter);
            var toStringConverter = new DateTimeToStringConverter();
            Add<DateTime?, string>(toStringConverter);
            Add<DateTime, string>(toStringConverter);
        }

        /// <summary>
        /// Adds a new converter between types.
        /// </summary>
        /// <typeparam name="TSource">Source type.</typeparam>
        /// <typeparam name="TTarget">Target type.</typeparam>
        /// <param name="converter">Converter instance to use for conversion.</param>
        protected void Add<TSource, TTarget>(ValueConverter converter)
        {
            var sourceType = typeof(TSource);
            var targetType = typeof(TTarget);

            if (!convertersBySourceType.ContainsKey(sourceType))
                convertersBySourceType[sourceType] = new Dictionary<Type, ValueConverter>();

            // Registering the same pair again replaces the earlier converter; a null converter
            // throws before anything is stored.
            convertersBySourceType[sourceType][targetType] = converter ?? throw new ArgumentNullException(nameof(converter));
        }

        /// <summary>
        /// Retrieves a converter to convert value of <paramref name="sourceValueType"/> into value of <paramref name="targetValueType"/>.
        /// </summary>
        /// <param name="sourceValueType">Source value type.</param>
        /// <param name="targetValueType">Target value type.</param>
        public ValueConverter GetConverter(Type sourceValueType, Type targetValueType)
        {
            // Lookup is by exact type only, with no base-type or nullable fallback; a missing pair
            // returns null rather than throwing.
            if (!convertersBySourceType.ContainsKey(sourceValueType))
                return null;

            if (!convertersBySourceType[sourceValueType].ContainsKey(targetValueType))
                return null;

            return convertersBySourceType[sourceValueType][targetValueType];
        }
    }
}
