namespace Ion.Sdk.Ddr
{
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;

    /// <summary>
    /// Interface for the <see cref="Ion.Sdk.Ddr.Models.CommonModels.AreaGroupInfo" />.
    /// </summary>
    public interface IAreaGroupInfo : IIdentifiableObject
    {
        /// <summary>
        /// Gets the caption or a keystring.
        /// </summary>
        string Caption { get; }

        /// <summary>
        /// Gets the description or a keystring.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets a value indicating whether this object is obsolete.
        /// </summary>
        bool IsObsolete { get; }

        /// <summary>
        /// Gets a list of regions in which this object is available.
        /// </summary>
        List<SimpleRegionInfo> SimpleRegionInfoList { get; }
    }
}
