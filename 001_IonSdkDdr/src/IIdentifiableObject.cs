namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Represents a public object with an unique integer identifier.
    /// </summary>
    public interface IIdentifiableObject
    {
        /// <summary>
        /// Gets the value associated with this identifier object.
        /// </summary>
        int Id { get; }
    }
}
