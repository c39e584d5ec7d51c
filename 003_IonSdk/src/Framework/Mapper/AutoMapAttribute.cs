namespace Ion.Sdk.Framework.Mapper
{
    /// <summary>
    /// Automatically maps properties by their name.
    /// </summary>
    internal sealed class AutoMapAttribute : MapAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoMapAttribute"/> class.
        /// </summary>
        public AutoMapAttribute()
            : base()
        {
        }
    }
}
