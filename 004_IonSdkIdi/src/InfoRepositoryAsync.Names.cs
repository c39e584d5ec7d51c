/*
 * Answers the name look-ups of IInfoRepositoryAsync by awaiting a full catalogue list and
 * searching it with the Get(name) extension, which matches an item's Name property. A single
 * look-up returns the first item with that name, or null. A list look-up returns one entry per
 * name that is found, in the order of the names passed in, and drops names that match nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// The look-ups by name, over the catalogue's full lists.
    /// </summary>
    internal sealed partial class InfoRepositoryAsync
    {
        /// <summary>
        /// The whole list is loaded even for a single name, and only the first match is returned.
        /// </summary>
        private static async Task<T> ByName<T>(Task<IEnumerable<T>> all, string name) => (await all).Get(name);

        private static async Task<IEnumerable<T>> ByNames<T>(Task<IEnumerable<T>> all, string[] names)
        {
            // The list is materialized once so that every name searches the same items without
            // enumerating the source again.
            var items = (await all).ToList();
            // Names are matched one at a time, so duplicates repeat and misses vanish; for example
            // names A, X, A with X unknown give A, A, so the result can be shorter than names.
            return names.Select(a => items.Get(a)).Where(a => a != null).ToList();
        }

        Task<IEnumerable<IAreaGroupInfo>> IInfoRepositoryAsync.GetAreaGroupInfoListByNames(params string[] names) =>
            ByNames(DataDisplayInfosAsync.GetAllAreaGroupInfos(), names);

        Task<InstrumentInfo> IInfoRepositoryAsync.InstrumentGetByName(string name) =>
            ByName(DataDisplayInfosAsync.GetAllInstrumentInfos(), name);

        Task<IEnumerable<InstrumentInfo>> IInfoRepositoryAsync.GetInstrumentInfoListByNames(params string[] names) =>
            ByNames(DataDisplayInfosAsync.GetAllInstrumentInfos(), names);

        Task<InstrumentVariantInfo> IInfoRepositoryAsync.InstrumentVariantGetByName(string name) =>
            ByName(DataDisplayInfosAsync.GetAllInstrumentVariantInfos(), name);

        Task<IEnumerable<InstrumentVariantInfo>> IInfoRepositoryAsync.GetInstrumentVariantInfoListByNames(params string[] names) =>
            ByNames(DataDisplayInfosAsync.GetAllInstrumentVariantInfos(), names);

        Task<IParameterInfo> IInfoRepositoryAsync.GetMeasurementParameterInfoByName(string name) =>
            ByName(DataDisplayInfosAsync.GetAllMeasurementParameterInfos(), name);

        /// <summary>
        /// Only items whose type is the concrete ParameterInfo survive OfType, so any other
        /// implementation of the parameter info interface is dropped even when its name matches.
        /// </summary>
        async Task<IEnumerable<ParameterInfo>> IInfoRepositoryAsync.GetMeasurementParameterInfoListByNames(params string[] names) =>
            (await ByNames(DataDisplayInfosAsync.GetAllMeasurementParameterInfos(), names)).OfType<ParameterInfo>().ToList();

        Task<IMeasurementResultLimitInfo> IInfoRepositoryAsync.GetMeasurementResultLimitInfoByName(string name) =>
            ByName(DataDisplayInfosAsync.GetAllMeasurementResultLimitInfos(), name);

        Task<IEnumerable<IMeasurementResultLimitInfo>> IInfoRepositoryAsync.GetMeasurementResultLimitInfoListByNames(params string[] names) =>
            ByNames(DataDisplayInfosAsync.GetAllMeasurementResultLimitInfos(), names);

        Task<IMeasurementResultInfo> IInfoRepositoryAsync.GetMeasurementResultInfoByName(string name) =>
            ByName(DataDisplayInfosAsync.GetAllMeasurementResultInfos(), name);

        Task<IEnumerable<IMeasurementResultInfo>> IInfoRepositoryAsync.GetMeasurementResultInfoListByNames(params string[] names) =>
            ByNames(DataDisplayInfosAsync.GetAllMeasurementResultInfos(), names);

        Task<MeasurementGraphStreamInfo> IInfoRepositoryAsync.GetMeasurementGraphStreamInfoByName(string name) =>
            ByName(DataDisplayInfosAsync.GetAllMeasurementGraphStreamInfos(), name);

        Task<IEnumerable<MeasurementGraphStreamInfo>> IInfoRepositoryAsync.GetMeasurementGraphStreamInfoListByNames(params string[] names) =>
            ByNames(DataDisplayInfosAsync.GetAllMeasurementGraphStreamInfos(), names);

        Task<MeasurementGraphInfo> IInfoRepositoryAsync.GetMeasurementGraphInfoByName(string name) =>
            ByName(DataDisplayInfosAsync.GetAllMeasurementGraphInfos(), name);

        Task<IEnumerable<MeasurementGraphInfo>> IInfoRepositoryAsync.GetMeasurementGraphInfoListByNames(params string[] names) =>
            ByNames(DataDisplayInfosAsync.GetAllMeasurementGraphInfos(), names);
    }
}
