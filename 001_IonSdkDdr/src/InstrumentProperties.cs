namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.PropertiesModels.InstrumentProperties"/>
    /// </summary>
    public class InstrumentProperties : CompPropWrapper<Models.PropertiesModels.InstrumentProperties>
    {
    }
}
