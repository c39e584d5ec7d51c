/*
 * Links a ParamId under a SoId to a group through the GroupGuid string, with an integer PossIdx,
 * and is itself keyed by GuId.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using Ion.Sdk.Ddr.Models.Base;

    public class SoGenericGroupParametersPosIdx : GuIdModel, IGuIdLargeModelToDict
    {
        public int SoId { get; set; }

        public int ParamId { get; set; }

        public string GroupGuid { get; set; }

        public int PossIdx { get; set; }
    }
}
