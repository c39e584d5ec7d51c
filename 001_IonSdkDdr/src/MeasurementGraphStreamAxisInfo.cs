/*
 * Wraps a graph stream axis model and resolves the single object the axis is linked to.
 * AssociatedObject reads a type id and an object id from the model. It picks the catalogue table
 * by the type id, fetches that model through DataProvider.Default and wraps it.
 */
using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.MeasurementModels.MeasurementGraphStreamAxisInfo"/>
    /// </summary>
    [DebuggerDisplay("MeasurementGraphStreamAxisInfo: Id = {Id}; Name = {Name}")]
    public class MeasurementGraphStreamAxisInfo : BaseWrapper<Models.MeasurementModels.MeasurementGraphStreamAxisInfo>, IIdentifiableObject
    {
        /// <summary>
        /// The measurement parameter, result or limit the axis shows (by AssociatedObjectTypeId); null for an unknown type.
        /// </summary>
        public object AssociatedObject
        {
            get
            {
                // The integer type id is cast to AssociatedObjectType. Any id with no matching
                // case falls through to default.
                switch ((AssociatedObjectType)BaseModel.AssociatedObjectTypeId)
                {
                    case AssociatedObjectType.MeasurementParameter:
                        // Parameters go through ConvertToWrappedParameterInfo, not the generic
                        // ConvertToWrapped that results and limits use.
                        return BaseWrapper.Default.ConvertToWrappedParameterInfo(DataProvider.Default.GetModel<Models.MeasurementModels.MeasurementParameterInfo>(BaseModel.AssociatedObjectId));
                    case AssociatedObjectType.MeasurementResult:
                        return BaseWrapper.Default.ConvertToWrapped<MeasurementResultInfo, Models.MeasurementModels.MeasurementResultInfo>(DataProvider.Default.GetModel<Models.MeasurementModels.MeasurementResultInfo>(BaseModel.AssociatedObjectId));
                    case AssociatedObjectType.MeasurementResultLimit:
                        return BaseWrapper.Default.ConvertToWrapped<MeasurementResultLimitInfo, Models.MeasurementModels.MeasurementResultLimitInfo>(DataProvider.Default.GetModel<Models.MeasurementModels.MeasurementResultLimitInfo>(BaseModel.AssociatedObjectId));
                    // An unknown type id returns null instead of throwing, so every caller has to
                    // check for null.
                    default:
                        return null;
                }
            }
        }
    }
}
