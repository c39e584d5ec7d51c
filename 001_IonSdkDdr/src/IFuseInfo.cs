namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Interface for the <see cref="Ion.Sdk.Ddr.Models.FuseModels.FuseInfo" />.
    /// </summary>
    public interface IFuseInfo : IIdentifiableObject, IObsoleteObject
    {
        /// <summary>
        /// Gets the <see cref="IFuseTypeInfo"/> that the <see cref="IFuseInfo"/> belongs to.
        /// </summary>
        IFuseTypeInfo FuseType { get; }

        /// <summary>
        /// Gets the rated current of the <see cref="IFuseInfo"/>.
        /// </summary>
        string RatedCurrent { get; }

        /// <summary>
        /// Gets the disconnection time of the <see cref="IFuseInfo"/>.
        /// </summary>
        string DisconnectionTime { get; }

        /// <summary>
        /// Gets the fuse value.
        /// </summary>
        string Value { get; }
    }
}
