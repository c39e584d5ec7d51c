/*
 * Gives each synchronous wrapper member a Task-returning extension method. Every method reads the
 * member at once on the calling thread and passes the value to Task.FromResult, so the returned
 * task is already complete. Any exception thrown by the member comes from the call itself and is
 * not stored in the task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Task-returning forms of the wrapper members, for callers that await the catalogue.
    /// </summary>
    public static class InfoExtensionsAsync
    {
        /// <summary>
        /// A null info throws NullReferenceException straight from this call, not through the task,
        /// because the member is read before Task.FromResult runs.
        /// </summary>
        public static Task<string> GetTextAsync(this ITranslatable info, LanguageInfo languageInfo) => Task.FromResult(info.GetText(languageInfo));

        public static Task<string> GetKeystringAsync(this IKeyStringObject info, LanguageInfo languageInfo) => Task.FromResult(info.GetKeystring(languageInfo));

        public static Task<IParameterValueTypeInfo> GetValueDataTypeAsync(this IValueInfo info) => Task.FromResult(info.ValueDataType);

        public static Task<IUnitInfo> GetUnitAsync(this IValueInfo info) => Task.FromResult(info.Unit);

        public static Task<IUnitPrefixInfo> GetUnitPrefixAsync(this IValueInfo info) => Task.FromResult(info.UnitPrefix);

        /// <summary>
        /// The task holds the same enumerable the property returns. If that sequence is deferred,
        /// its work runs when the caller enumerates it after awaiting, not when the task is
        /// created.
        /// </summary>
        public static Task<IEnumerable<IParameterValueInfo>> GetValueInfoListAsync(this IParameterValueInfoList info) => Task.FromResult(info.ValueInfoList);

        public static Task<IEnumerable<IFormulaInfo>> GetFormulaInfoListAsync(this IMeasurementInfo info) => Task.FromResult(info.FormulaInfoList);

        /// <summary>
        /// Shares its name with the IMeasurementInfo overload above. The compiler picks between the
        /// two by the static type of info.
        /// </summary>
        public static Task<IEnumerable<IFormulaInfo>> GetFormulaInfoListAsync(this IParameterInfo info) => Task.FromResult(info.FormulaInfoList);

        public static Task<IEnumerable<IMeasurementResultInfo>> GetResultInfoListAsync(this IMeasurementInfo info) => Task.FromResult(info.ResultInfoList);

        public static Task<IEnumerable<IMeasurementResultInfo>> GetSubResultInfoListAsync(this IMeasurementInfo info) => Task.FromResult(info.SubResultInfoList);

        public static Task<IEnumerable<IParameterInfo>> GetParameterInfoListAsync(this IMeasurementInfo info) => Task.FromResult(info.ParameterInfoList);

        public static Task<IEnumerable<IParameterInfo>> GetSubParameterInfoListAsync(this IMeasurementInfo info) => Task.FromResult(info.SubParameterInfoList);

        /// <summary>
        /// Yields the concrete MeasurementGraphInfo type rather than an interface, to match the
        /// type of the GraphInfoList property.
        /// </summary>
        public static Task<IEnumerable<MeasurementGraphInfo>> GetGraphInfoListAsync(this IMeasurementInfo info) => Task.FromResult(info.GraphInfoList);

        public static Task<IMeasurementResultLimitInfo> GetLimitInfoAsync(this IMeasurementResultLimitWithComparerInfo info) => Task.FromResult(info.LimitInfo);

        public static Task<IMeasurementResultInfo> GetResultInfoAsync(this IMeasurementResultLimitWithComparerInfo info) => Task.FromResult(info.ResultInfo);

        public static Task<IMeasurementInspectionDataTypeInfo> GetDataTypeInfoAsync(this IMeasurementInspectionInfo info) => Task.FromResult(info.DataTypeInfo);

        public static Task<IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo>> GetPredefinedValueInfoListAsync(this IMeasurementInspectionDataTypeInfo info) => Task.FromResult(info.PredefinedValueInfoList);

        public static Task<IEnumerable<MeasurementGraphStreamInfo>> GetStreamInfoListAsync(this MeasurementGraphInfo info) => Task.FromResult(info.StreamInfoList);

        public static Task<IEnumerable<MeasurementGraphStreamAxisInfo>> GetAxisInfoListAsync(this MeasurementGraphStreamInfo info) => Task.FromResult(info.AxisInfoList);

        /// <summary>
        /// The result is typed object and can be null when the axis type is not recognised, so
        /// callers must test the runtime type before using it.
        /// </summary>
        public static Task<object> GetAssociatedObjectAsync(this MeasurementGraphStreamAxisInfo info) => Task.FromResult(info.AssociatedObject);
    }
}
