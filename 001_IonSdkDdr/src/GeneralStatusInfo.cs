namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.CommonModels.GeneralStatusInfo"/>
    /// </summary>
    public class GeneralStatusInfo : BaseWrapper<Models.CommonModels.GeneralStatusInfo>, IGeneralStatusInfo
    {
    }
}
