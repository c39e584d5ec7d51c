/*
 * Links a parameter id to a group, given by guid string within an SoId, at position PossIdx.
 */
namespace Ion.Sdk.Ddr
{
    public interface ISoGenericGroupParametersPosIdxInfo : IGuIdIdentifiableObject
    {
        int SoId { get; }
        int ParamId { get; }
        string GroupGuid { get; }
        int PossIdx { get; }
    }
}
