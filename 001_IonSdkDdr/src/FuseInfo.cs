/*
 * Exposes a catalogue fuse model through read-only properties. Most properties pass values
 * straight from BaseModel, while FuseType looks up the fuse type model by its id and wraps it.
 */
using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.FuseModels.FuseInfo"/>
    /// </summary>
    [DebuggerDisplay("FuseInfo: Id = {Id}; Name = {Name}")]
    public class FuseInfo : BaseWrapper<Models.FuseModels.FuseInfo>, IFuseInfo
    {
        /// <summary>
        /// Resolves FuseTypeId through DataProvider.Default and wraps the result. This property
        /// keeps no copy, so every read repeats the lookup and the wrapping.
        /// </summary>
        public IFuseTypeInfo FuseType => BaseWrapper.Default.ConvertToWrapped<FuseTypeInfo, Models.FuseModels.FuseTypeInfo>(DataProvider.Default.GetModel<Models.FuseModels.FuseTypeInfo>(BaseModel.FuseTypeId));

        public string RatedCurrent => BaseModel.RatedCurrent;

        public string DisconnectionTime => BaseModel.DisconnectionTime;

        public string Value => BaseModel.Value;

        public bool IsObsolete => BaseModel.IsObsolete;
    }
}
