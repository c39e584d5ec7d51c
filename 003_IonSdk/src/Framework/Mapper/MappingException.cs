using System;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// Occurs on conversion errors during map.
    /// </summary>
    internal class MappingException : Exception
    {
        /// <summary>
        /// Gets or sets original property of source object.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets source type of mapped object, which leads to conversion error.
        /// </summary>
        public Type SourceType { get; set; }

        /// <summary>
        /// Gets or sets target type of mapped object, which leads to conversion error to target property type.
        /// </summary>
        public Type TargeType { get; set; }

        /// <summary>
        /// Initialize new instance of the <see cref="MappingException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">Inner exception.</param>
        public MappingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
