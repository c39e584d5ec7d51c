namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Represents a public object with an unique integer identifier and parent.
    /// </summary>
    public interface IIdentifiableWithParentObject
    {
        /// <summary>
        /// Gets the value associated with this identifier object.
        /// </summary>
        int? ParentId { get; }
    }
}
