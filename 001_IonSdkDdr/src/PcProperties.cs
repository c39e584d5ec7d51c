namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.PropertiesModels.PcProperties"/>
    /// </summary>
    public class PcProperties : CompPropWrapper<Models.PropertiesModels.PcProperties>
    {
    }
}
