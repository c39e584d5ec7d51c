namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Interface for <see cref="Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo" />.
    /// </summary>
    public interface IMeasurementInspectionDataTypePredefinedValueInfo : IIdentifiableObject, ITranslatable
    {
        /// <summary>
        /// Gets the parameter type represent as <see cref="int" />.
        /// </summary>
        int EnumValue { get; }

        /// <summary>
        /// Gets the name of the predefined value.
        /// </summary>
        string Name { get; }
    }
}
