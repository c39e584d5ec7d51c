namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Interface for the <see cref="Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultLimitWithComparerInfo"/>.
    /// </summary>
    public interface IMeasurementResultLimitWithComparerInfo
    {
        /// <summary>
        /// Gets the comparer type.
        /// </summary>
        string Comparer { get; }

        /// <summary>
        /// Gets the measurement result limit information.
        /// </summary>
        IMeasurementResultLimitInfo LimitInfo { get; }

        /// <summary>
        /// Gets the measurement result information.
        /// </summary>
        IMeasurementResultInfo ResultInfo { get; }
    }
}
