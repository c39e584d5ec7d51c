/*
 * Wraps a measurement graph model and resolves the streams it lists by id.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementGraphInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementGraphInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementGraphInfo : BaseWrapper<Models.MeasurementModels.MeasurementGraphInfo>, IIdentifiableObject
    {
        /// <summary>
        /// Fetches the stream models for StreamInfoIds through DataProvider.Default and wraps each
        /// one. The lookup is repeated on every read.
        /// </summary>
        public IEnumerable<MeasurementGraphStreamInfo> StreamInfoList => BaseWrapper.Default.ConvertListToWrapped<MeasurementGraphStreamInfo, Models.MeasurementModels.MeasurementGraphStreamInfo>(DataProvider.Default.GetListFromIds<Models.MeasurementModels.MeasurementGraphStreamInfo>(BaseModel.StreamInfoIds));
    }
}
