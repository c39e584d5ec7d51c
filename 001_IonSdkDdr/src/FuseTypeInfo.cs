/*
 * Exposes a catalogue fuse type model as read-only properties that read BaseModel on each access.
 */
using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.FuseModels.FuseTypeInfo"/>
    /// </summary>
    [DebuggerDisplay("FuseTypeInfo: Id = {Id}; Name = {Name}")]
    public class FuseTypeInfo : BaseWrapper<Models.FuseModels.FuseTypeInfo>, IFuseTypeInfo
    {
        public int MaskValue => BaseModel.MaskValue;

        /// <summary>
        /// Casts the stored numeric id straight to FuseValueType. An id with no named member still
        /// casts without error and shows up as a plain number.
        /// </summary>
        public FuseValueType ValueType => (FuseValueType)BaseModel.ValueTypeId;

        public string Unit => BaseModel.Unit;

        public bool IsObsolete => BaseModel.IsObsolete;
    }
}
