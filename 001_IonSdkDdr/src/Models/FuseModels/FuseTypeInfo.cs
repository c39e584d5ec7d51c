/*
 * Fuse type with an integer mask, an obsolete flag, a unit string and a ValueTypeId held as a
 * plain int.
 */
namespace Ion.Sdk.Ddr.Models.FuseModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("FuseTypeInfo: Id = {Id}; Name = {Name}")]
    public class FuseTypeInfo : Model, ILargeModelToDict
    {
        public int MaskValue { get; set; }

        public int ValueTypeId { get; set; }

        public bool IsObsolete { get; set; }

        public string Unit { get; set; }
    }
}
