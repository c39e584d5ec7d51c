/*
 * Instrument variant with a code, an obsolete flag and a region list that starts empty, keyed by
 * Model's integer Id.
 */
namespace Ion.Sdk.Ddr.Models.InstrumentModels
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.CommonModels;

    [DebuggerDisplay("InstrumentVariantInfo: Id = {Id}; Name = {Name}")]
    public class InstrumentVariantInfo : Model, ILargeModelToDict
    {
        public bool IsObsolete { get; set; }

        public string Code { get; set; }

        public List<SimpleRegionInfo> InRegions { get; set; } = new List<SimpleRegionInfo>();
    }
}
