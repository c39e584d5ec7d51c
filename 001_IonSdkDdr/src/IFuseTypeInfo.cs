namespace Ion.Sdk.Ddr
{
    using Ion.Sdk.Ddr.Models.FuseModels;
    using TypeModel = Ion.Sdk.Ddr.Models.FuseModels.FuseTypeInfo;

    /// <summary>
    /// Interface for the <see cref="FuseTypeInfo" />.
    /// </summary>
    public interface IFuseTypeInfo : IIdentifiableObject, IObsoleteObject
    {
        /// <summary>
        /// Gets the mask value of the fuse type.
        /// </summary>
        int MaskValue { get; }

        /// <summary>
        /// Gets the type of the <see cref="ValueType"/>.
        /// </summary>
        FuseValueType ValueType { get; }

        /// <summary>
        /// Gets the unit.
        /// </summary>
        string Unit { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        string Name { get; }
    }
}
