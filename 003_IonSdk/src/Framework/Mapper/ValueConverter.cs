using System;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// Converts a value between the types of a source and a target property.
    /// </summary>
    internal abstract class ValueConverter
    {
        /// <summary>
        /// Gets a value indicating whether <see cref="ConvertBack"/> may be used for the opposite direction.
        /// </summary>
        public virtual bool SupportsTwoWayConversion => true;

        /// <summary>
        /// Convert from source value to target value.
        /// </summary>
        /// <param name="value">Source value</param>
        /// <param name="targetType">Target type</param>
        /// <param name="contexts">Context objects handed on by the caller of the mapping.</param>
        /// <returns>Target value</returns>
        public abstract object Convert(object value, Type targetType, params object[] contexts);

        /// <summary>
        /// Convert from target value back to source value.
        /// </summary>
        /// <param name="value">Target value</param>
        /// <returns>Source value</returns>
        public abstract object ConvertBack(object value);
    }
}
