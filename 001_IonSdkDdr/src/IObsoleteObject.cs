namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Represents a public object with a flag indicating a status (Obsolete or not).
    /// </summary>
    public interface IObsoleteObject
    {
        /// <summary>
        /// Gets a value indicating whether this object is obsolete or not.
        /// </summary>
        bool IsObsolete { get; }
    }
}
