namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Interface for <see cref="Ion.Sdk.Ddr.Models.CommonModels.GeneralStatusInfo" />.
    /// </summary>
    public interface IGeneralStatusInfo : IIdentifiableObject
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }
    }
}
