namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Interface for the <see cref="Ion.Sdk.Ddr.Models.PropertiesModels.ParameterProperties"/>.
    /// </summary>
    public interface IParameterProperties
    {
        /// <summary>
        /// Gets a value indicating whether the parameter allows custom drop down values.
        /// </summary>
        bool AllowCustomDropDownValues { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter allows custom values.
        /// </summary>
        bool AllowCustomValues { get; }

        /// <summary>
        /// Gets a value indicating whether the parameter is obsolete.
        /// </summary>
        bool IsObsolete { get; }
    }
}
