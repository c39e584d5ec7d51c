/*
 * Region entry with an identity, a name, an unsigned mask value and an optional master region id.
 */
namespace Ion.Sdk.Ddr
{
    public interface IRegionInfo : IIdentifiableObject
    {
        uint MaskValue { get; }
        int? MasterRegionInfoId { get; }
        string Name { get; }
    }
}
