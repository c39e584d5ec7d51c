/*
 * Forwards Name, SoId, Caption and Description of the wrapped group model through BaseModel on
 * each read, so the wrapper itself holds no copy.
 */
namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.CommonModels.SoGenericGroupInfo"/>
    /// </summary>
    public class SoGenericGroupInfo : BaseGuIdWrapper<Models.CommonModels.SoGenericGroupInfo>, ISoGenericGroupInfo
    {
        public string Name => BaseModel.Name;

        public int SoId => BaseModel.SoId;

        public string Caption => BaseModel.Caption;

        public string Description => BaseModel.Description;
    }
}
