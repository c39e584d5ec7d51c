/*
 * Named group with a guid-style identity, an SoId, a caption and a description.
 */
namespace Ion.Sdk.Ddr
{
    public interface ISoGenericGroupInfo : IGuIdIdentifiableObject
    {
        string Name { get; }
        int SoId { get; }
        string Caption { get; }
        string Description { get; }
    }
}
