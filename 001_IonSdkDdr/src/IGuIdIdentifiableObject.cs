namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Represents object with GuId field.
    /// </summary>
    public interface IGuIdIdentifiableObject
    {
        /// <summary>
        /// Gets the value associated with this identifier object.
        /// </summary>
        string GuId { get; }
    }
}
