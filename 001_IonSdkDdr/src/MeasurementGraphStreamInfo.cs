using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementGraphStreamInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementGraphStreamInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementGraphStreamInfo : BaseWrapper<Models.MeasurementModels.MeasurementGraphStreamInfo>, IIdentifiableObject
    {
        /// <summary>
        /// The axes are the children of the stream (axis ParentId = stream id).
        /// </summary>
        public IEnumerable<MeasurementGraphStreamAxisInfo> AxisInfoList => BaseWrapper.Default.ConvertListToWrapped<MeasurementGraphStreamAxisInfo, Models.MeasurementModels.MeasurementGraphStreamAxisInfo>(DataProvider.Default.GetList<Models.MeasurementModels.MeasurementGraphStreamAxisInfo>((int?)BaseModel.Id));
    }
}
