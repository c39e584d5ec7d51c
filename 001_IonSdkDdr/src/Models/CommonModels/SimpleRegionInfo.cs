/*
 * Value-type pair of a region Id and a ChildMask, whose set bits GetChildRegions resolves into
 * child regions.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;

    [DebuggerDisplay("SimpleRegionInfo: Id = {Id}; ChildMask = {ChildMask}")]
    public struct SimpleRegionInfo
    {
        public int Id { get; set; }

        public uint ChildMask { get; set; }
    }
}
