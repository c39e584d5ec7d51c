/*
 * Instrument with a code and an obsolete flag, plus a list of variant Ids and a list of regions.
 * Both lists start empty, so callers can add to them without a null check.
 */
namespace Ion.Sdk.Ddr.Models.InstrumentModels
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.CommonModels;

    [DebuggerDisplay("InstrumentInfo: Id = {Id}; Name = {Name}")]
    public class InstrumentInfo : Model
    {
        public string Code { get; set; }

        public bool IsObsolete { get; set; }

        public List<int> VariantIds { get; set; } = new List<int>();

        public List<SimpleRegionInfo> InRegions { get; set; } = new List<SimpleRegionInfo>();
    }
}
