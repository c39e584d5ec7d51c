/*
 * Forwards SoId, ParamId, GroupGuid and PossIdx of the wrapped model through BaseModel, read-only,
 * so each read reflects the values the model holds at that moment.
 */
namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.CommonModels.SoGenericGroupParametersPosIdx"/>
    /// </summary>
    public class SoGenericGroupParametersPosIdx : BaseGuIdWrapper<Models.CommonModels.SoGenericGroupParametersPosIdx>, ISoGenericGroupParametersPosIdxInfo
    {
        public int SoId => BaseModel.SoId;

        public int ParamId => BaseModel.ParamId;

        public string GroupGuid => BaseModel.GroupGuid;

        public int PossIdx => BaseModel.PossIdx;
    }
}
