/*
 * Exposes three flags of the wrapped parameter-properties model as read-only properties, each read
 * from ComPropModel on every access, so they follow the model's current values.
 */
namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.PropertiesModels.ParameterProperties"/>
    /// </summary>
    public class ParameterProperties : CompPropWrapper<Models.PropertiesModels.ParameterProperties>, IParameterProperties
    {
        public bool AllowCustomDropDownValues => ComPropModel.AllowCustomDropDownValues;

        public bool AllowCustomValues => ComPropModel.AllowCustomValues;

        public bool IsObsolete => ComPropModel.IsObsolete;
    }
}
