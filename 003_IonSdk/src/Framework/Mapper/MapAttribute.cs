using System;

namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// Defines mapping for properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class MapAttribute : Attribute
    {
        /// <summary>
        /// Each attribute instance gets its own identity, so two attributes with identical settings
        /// are still unequal.
        /// </summary>
        private readonly Guid id = Guid.NewGuid();

        /// <summary>
        /// Gets or sets a value indicating whether to ignore.
        /// </summary>
        public bool Ignore { get; set; }

        /// <summary>
        /// Gets or sets source property name.
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Gets or sets value converter to convert source property value to target property value.
        /// </summary>
        public Type ValueConverter { get; set; }

        /// <summary>
        /// Gets or sets value converter to convert target property value to source property value.
        /// </summary>
        public Type ValueBackConverter { get; set; }

        /// <summary>
        /// Gets or sets property name to store value to.
        /// </summary>
        public string Property { get; set; }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// <c>true</c> if the specified object  is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Equality rests only on the instance identity, not on Ignore, Source, Property or the
            // converter types; this replaces Attribute's default comparison of field values.
            return (obj as MapAttribute)?.id == id;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes the same identity that Equals compares, so equal attributes always give equal
            // hash codes.
            return id.GetHashCode();
        }
    }
}
