namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Basic object with caption interface.
    /// It is usually used for translatable objects.
    /// </summary>
    public interface IObjectWithCaption
    {
        /// <summary>
        /// Gets the caption.
        /// </summary>
        string Caption { get; }
    }
}
