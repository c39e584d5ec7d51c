using System.Diagnostics;
using Ion.Sdk.Ddr.Models.MeasurementModels;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementResultLimitWithComparerInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementResultLimitWithComparerInfo: ResultInfo.Id = {ResultInfo.Id}; ResultInfo.Name = {ResultInfo.Name}; LimitInfo.Id = {LimitInfo.Id}; LimitInfo.Name = {LimitInfo.Name}")]
    public class MeasurementResultLimitWithComparerInfo : CompPropWrapper<Models.MeasurementModels.MeasurementResultLimitWithComparerInfo>,
        IMeasurementResultLimitWithComparerInfo
    {
        /// <inheritdoc />
        public IMeasurementResultInfo ResultInfo => BaseWrapper.Default.ConvertToWrapped<MeasurementResultInfo, Models.MeasurementModels.MeasurementResultInfo>(DataProvider.Default.GetModel<Models.MeasurementModels.MeasurementResultInfo>(this.ComPropModel.ResultInfoId, false));

        /// <inheritdoc />
        public IMeasurementResultLimitInfo LimitInfo => BaseWrapper.Default.ConvertToWrapped<MeasurementResultLimitInfo, Models.MeasurementModels.MeasurementResultLimitInfo>(DataProvider.Default.GetModel<Models.MeasurementModels.MeasurementResultLimitInfo>(this.ComPropModel.LimitInfoId, false));

        /// <inheritdoc />
        public string Comparer => this.ComPropModel.Comparer;
    }
}
