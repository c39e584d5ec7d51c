/*
 * Serves read-only lookups of info records (fuses, units, regions, languages, instruments,
 * measurements and more) as tasks, by forwarding each interface member to the static
 * DataDisplayInfosAsync method of the same purpose with the same arguments. One process-wide
 * default instance sits in a static field, exposed through an internal property whose setter
 * rejects null. The constructor creates a nested measurement group and hands it this instance. The
 * group picks one of the repository's measurement "get all" members from the requested generic
 * type and filters the result with OfType. The repository keeps no state of its own beyond that
 * group reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    internal sealed partial class InfoRepositoryAsync : IInfoRepositoryAsync
    {
        /// <summary>
        /// Built by the static field initializer, so the first use of the class runs the
        /// constructor below and creates one measurement group for this default instance.
        /// </summary>
        private static IInfoRepositoryAsync defaultRepository = new InfoRepositoryAsync();

        /// <summary>
        /// The readonly measurement field is assigned only here, so every instance owns exactly one
        /// group for its whole lifetime.
        /// </summary>
        public InfoRepositoryAsync()
        {
            // Passing this before the constructor finishes is fine because the group only stores
            // the reference and makes no calls until GetListAsync runs.
            this.measurement = new MeasurementGroupAsync(this);
        }

        /// <summary>
        /// The getter cannot return null: the initializer assigns an instance and the setter
        /// refuses null. A replacement set here is returned to every later reader of Default.
        /// </summary>
        internal static IInfoRepositoryAsync Default
        {
            get { return defaultRepository; }

            set
            {
                // Rejecting null keeps the non-null guarantee of the getter, so callers can use
                // Default without checking it.
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                defaultRepository = value;
            }
        }

        /// <summary>
        /// Every forwarding member is an explicit interface implementation, reachable only through
        /// an IInfoRepositoryAsync reference. It returns the callee's task unchanged, without
        /// await, so an exception the callee throws before producing a task reaches the caller at
        /// once. A task that fails later reports its error on await.
        /// </summary>
        Task<IEnumerable<IFuseInfo>> IInfoRepositoryAsync.GetFuseInfoListByFuseTypeId(int fuseTypeId)
        {
            return DataDisplayInfosAsync.GetFuseInfoListByFuseTypeId(fuseTypeId);
        }

        Task<IFuseTypeInfo> IInfoRepositoryAsync.GetFuseTypeInfoById(int id)
        {
            return DataDisplayInfosAsync.GetFuseTypeInfoById(id);
        }

        /// <summary>
        /// The id list is handed over as given, with no null, empty or duplicate check here, so any
        /// handling of those cases comes from DataDisplayInfosAsync.
        /// </summary>
        Task<IEnumerable<IFuseTypeInfo>> IInfoRepositoryAsync.GetFuseTypeInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetFuseTypeInfoListByIds(ids);
        }

        Task<IEnumerable<IFuseTypeInfo>> IInfoRepositoryAsync.GetAllFuseTypeInfos()
        {
            return DataDisplayInfosAsync.GetAllFuseTypeInfos();
        }

        Task<IUnitInfo> IInfoRepositoryAsync.GetUnitInfoById(int id)
        {
            return DataDisplayInfosAsync.GetUnitInfoById(id);
        }

        Task<IEnumerable<IUnitInfo>> IInfoRepositoryAsync.GetUnitInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetUnitInfoListByIds(ids);
        }

        Task<IUnitInfo> IInfoRepositoryAsync.GetUnitInfoByName(string name)
        {
            return DataDisplayInfosAsync.GetUnitInfoByName(name);
        }

        /// <summary>
        /// With params, callers may pass names as separate arguments or as one array. Either way
        /// the resulting array goes through unchanged, and calling with no arguments passes an
        /// empty array.
        /// </summary>
        Task<IEnumerable<IUnitInfo>> IInfoRepositoryAsync.GetUnitInfoListByNames(params string[] names)
        {
            return DataDisplayInfosAsync.GetUnitInfoListByNames(names);
        }

        /// <summary>
        /// The "get all" members take no filter. GetListAsync in the measurement group relies on
        /// the measurement-related ones.
        /// </summary>
        Task<IEnumerable<IUnitInfo>> IInfoRepositoryAsync.GetAllUnitInfos()
        {
            return DataDisplayInfosAsync.GetAllUnitInfos();
        }

        Task<IUnitPrefixInfo> IInfoRepositoryAsync.GetUnitPrefixInfoById(int id)
        {
            return DataDisplayInfosAsync.GetUnitPrefixInfoById(id);
        }

        Task<IEnumerable<IUnitPrefixInfo>> IInfoRepositoryAsync.GetUnitPrefixInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetUnitPrefixInfoListByIds(ids);
        }

        Task<IEnumerable<IUnitPrefixInfo>> IInfoRepositoryAsync.GetAllUnitPrefixInfos()
        {
            return DataDisplayInfosAsync.GetAllUnitPrefixInfos();
        }

        Task<IStructureObjectInfo> IInfoRepositoryAsync.GetStructureObjectInfoById(int id)
        {
            return DataDisplayInfosAsync.GetStructureObjectInfoById(id);
        }

        Task<IEnumerable<IStructureObjectInfo>> IInfoRepositoryAsync.GetStructureObjectInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetStructureObjectInfoListByIds(ids);
        }

        Task<IStructureObjectInfo> IInfoRepositoryAsync.GetStructureObjectInfoByName(string name)
        {
            return DataDisplayInfosAsync.GetStructureObjectInfoByName(name);
        }

        /// <summary>
        /// Same name-list forwarding as for units. The array built by params is passed on without
        /// being copied.
        /// </summary>
        Task<IEnumerable<IStructureObjectInfo>> IInfoRepositoryAsync.GetStructureObjectInfoListByNames(params string[] names)
        {
            return DataDisplayInfosAsync.GetStructureObjectInfoListByNames(names);
        }

        Task<IEnumerable<IStructureObjectInfo>> IInfoRepositoryAsync.GetAllStructureObjectInfos()
        {
            return DataDisplayInfosAsync.GetAllStructureObjectInfos();
        }

        Task<IParameterInfo> IInfoRepositoryAsync.GetStructureParameterInfoById(int id)
        {
            return DataDisplayInfosAsync.GetStructureParameterInfoById(id);
        }

        Task<IEnumerable<IParameterInfo>> IInfoRepositoryAsync.GetStructureParameterInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetStructureParameterInfoListByIds(ids);
        }

        Task<IParameterInfo> IInfoRepositoryAsync.GetStructureParameterInfoByName(string name)
        {
            return DataDisplayInfosAsync.GetStructureParameterInfoByName(name);
        }

        Task<IEnumerable<IParameterInfo>> IInfoRepositoryAsync.GetStructureParameterInfoListByNames(params string[] names)
        {
            return DataDisplayInfosAsync.GetStructureParameterInfoListByNames(names);
        }

        Task<IEnumerable<IParameterInfo>> IInfoRepositoryAsync.GetAllStructureParameterInfos()
        {
            return DataDisplayInfosAsync.GetAllStructureParameterInfos();
        }

        /// <summary>
        /// Language lookups return the concrete LanguageInfo type rather than an interface, unlike
        /// most other groups here.
        /// </summary>
        Task<LanguageInfo> IInfoRepositoryAsync.GetLanguageInfoById(int id)
        {
            return DataDisplayInfosAsync.GetLanguageInfoById(id);
        }

        Task<IEnumerable<LanguageInfo>> IInfoRepositoryAsync.GetLanguageInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetLanguageInfoListByIds(ids);
        }

        Task<LanguageInfo> IInfoRepositoryAsync.GetLanguageInfoByName(string name)
        {
            return DataDisplayInfosAsync.GetLanguageInfoByName(name);
        }

        Task<IEnumerable<LanguageInfo>> IInfoRepositoryAsync.GetLanguageInfoListByNames(params string[] names)
        {
            return DataDisplayInfosAsync.GetLanguageInfoListByNames(names);
        }

        Task<IEnumerable<LanguageInfo>> IInfoRepositoryAsync.GetAllLanguageInfos()
        {
            return DataDisplayInfosAsync.GetAllLanguageInfos();
        }

        Task<IRegionInfo> IInfoRepositoryAsync.GetRegionInfoById(int id)
        {
            return DataDisplayInfosAsync.GetRegionInfoById(id);
        }

        Task<IEnumerable<IRegionInfo>> IInfoRepositoryAsync.GetRegionInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetRegionInfoListByIds(ids);
        }

        Task<IRegionInfo> IInfoRepositoryAsync.GetRegionInfoByName(string name)
        {
            return DataDisplayInfosAsync.GetRegionInfoByName(name);
        }

        Task<IEnumerable<IRegionInfo>> IInfoRepositoryAsync.GetRegionInfoListByNames(params string[] names)
        {
            return DataDisplayInfosAsync.GetRegionInfoListByNames(names);
        }

        Task<IEnumerable<IRegionInfo>> IInfoRepositoryAsync.GetAllRegionInfos()
        {
            return DataDisplayInfosAsync.GetAllRegionInfos();
        }

        /// <summary>
        /// Only region lookups have a member that returns a list from a single id instead of a
        /// single record.
        /// </summary>
        Task<IEnumerable<IRegionInfo>> IInfoRepositoryAsync.GetChildRegionInfos(int id)
        {
            return DataDisplayInfosAsync.GetChildRegionInfos(id);
        }

        Task<IGeneralStatusInfo> IInfoRepositoryAsync.GetGeneralStatusInfoById(int id)
        {
            return DataDisplayInfosAsync.GetGeneralStatusInfoById(id);
        }

        Task<IEnumerable<IGeneralStatusInfo>> IInfoRepositoryAsync.GetGeneralStatusInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetGeneralStatusInfoListByIds(ids);
        }

        Task<IEnumerable<IGeneralStatusInfo>> IInfoRepositoryAsync.GetAllGeneralStatusInfos()
        {
            return DataDisplayInfosAsync.GetAllGeneralStatusInfos();
        }

        Task<IAreaGroupInfo> IInfoRepositoryAsync.GetAreaGroupInfoById(int id)
        {
            return DataDisplayInfosAsync.GetAreaGroupInfoById(id);
        }

        Task<IEnumerable<IAreaGroupInfo>> IInfoRepositoryAsync.GetAreaGroupInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetAreaGroupInfoListByIds(ids);
        }

        Task<IAreaGroupInfo> IInfoRepositoryAsync.GetAreaGroupInfoByName(string name)
        {
            return DataDisplayInfosAsync.GetAreaGroupInfoByName(name);
        }

        Task<IEnumerable<IAreaGroupInfo>> IInfoRepositoryAsync.GetAllAreaGroupInfos()
        {
            return DataDisplayInfosAsync.GetAllAreaGroupInfos();
        }

        /// <summary>
        /// The name departs from the GetXInfoById pattern, but it forwards the id in the same way
        /// as the other by-id members.
        /// </summary>
        Task<InstrumentInfo> IInfoRepositoryAsync.InstrumentGetById(int id)
        {
            return DataDisplayInfosAsync.InstrumentGetById(id);
        }

        Task<IEnumerable<InstrumentInfo>> IInfoRepositoryAsync.GetInstrumentInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetInstrumentInfoListByIds(ids);
        }

        Task<IEnumerable<InstrumentInfo>> IInfoRepositoryAsync.GetAllInstrumentInfos()
        {
            return DataDisplayInfosAsync.GetAllInstrumentInfos();
        }

        Task<InstrumentVariantInfo> IInfoRepositoryAsync.InstrumentVariantGetById(int id)
        {
            return DataDisplayInfosAsync.InstrumentVariantGetById(id);
        }

        Task<IEnumerable<InstrumentVariantInfo>> IInfoRepositoryAsync.GetInstrumentVariantInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetInstrumentVariantInfoListByIds(ids);
        }

        Task<IEnumerable<InstrumentVariantInfo>> IInfoRepositoryAsync.GetAllInstrumentVariantInfos()
        {
            return DataDisplayInfosAsync.GetAllInstrumentVariantInfos();
        }

        /// <summary>
        /// Takes no arguments and returns a single record, the only such member in this class.
        /// </summary>
        Task<VersionInfo> IInfoRepositoryAsync.GetVersionInfo()
        {
            return DataDisplayInfosAsync.GetVersionInfo();
        }

        /// <summary>
        /// Unlike the plain forwarders, this awaits and then returns the value. Any exception, even
        /// one thrown before the callee returns a task, is therefore captured in this method's task
        /// and surfaces on await. The awaited value is converted to the declared element type on
        /// return.
        /// </summary>
        async Task<IParameterInfo> IInfoRepositoryAsync.GetMeasurementParameterInfoById(int id)
        {
            var ret = await DataDisplayInfosAsync.GetMeasurementParameterInfoById(id);

            return ret;
        }

        /// <summary>
        /// Same await-and-return shape as the by-id variant, so failures of the list lookup also
        /// show up only when the returned task is awaited.
        /// </summary>
        async Task<IEnumerable<IParameterInfo>> IInfoRepositoryAsync.GetMeasurementParameterInfoListByIds(List<int> ids)
        {
            var ret = await DataDisplayInfosAsync.GetMeasurementParameterInfoListByIds(ids);

            return ret;
        }

        /// <summary>
        /// GetListAsync calls this member for ParameterInfo and IParameterInfo requests, so errors
        /// here reach its callers through the awaited task.
        /// </summary>
        async Task<IEnumerable<IParameterInfo>> IInfoRepositoryAsync.GetAllMeasurementParameterInfos()
        {
            var ret = await DataDisplayInfosAsync.GetAllMeasurementParameterInfos();

            return ret;
        }

        /// <summary>
        /// The name omits "Info" in the by-id member, but it forwards the id exactly as the list
        /// and all members below do.
        /// </summary>
        Task<IParameterValueTypeInfo> IInfoRepositoryAsync.GetParameterValueTypeById(int id)
        {
            return DataDisplayInfosAsync.GetParameterValueTypeById(id);
        }

        Task<IEnumerable<IParameterValueTypeInfo>> IInfoRepositoryAsync.GetParameterValueTypeInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetParameterValueTypeInfoListByIds(ids);
        }

        Task<IEnumerable<IParameterValueTypeInfo>> IInfoRepositoryAsync.GetAllParameterValueTypeInfos()
        {
            return DataDisplayInfosAsync.GetAllParameterValueTypeInfos();
        }

        Task<IMeasurementResultLimitInfo> IInfoRepositoryAsync.GetMeasurementResultLimitInfoById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementResultLimitInfoById(id);
        }

        Task<IEnumerable<IMeasurementResultLimitInfo>> IInfoRepositoryAsync.GetMeasurementResultLimitInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementResultLimitInfoListByIds(ids);
        }

        Task<IEnumerable<IMeasurementResultLimitInfo>> IInfoRepositoryAsync.GetAllMeasurementResultLimitInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementResultLimitInfos();
        }

        Task<IMeasurementResultInfo> IInfoRepositoryAsync.GetMeasurementResultInfoById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementResultInfoById(id);
        }

        Task<IEnumerable<IMeasurementResultInfo>> IInfoRepositoryAsync.GetMeasurementResultInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementResultInfoListByIds(ids);
        }

        Task<IEnumerable<IMeasurementResultInfo>> IInfoRepositoryAsync.GetAllMeasurementResultInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementResultInfos();
        }

        Task<MeasurementGraphStreamInfo> IInfoRepositoryAsync.GetMeasurementGraphStreamInfoById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementGraphStreamInfoById(id);
        }

        Task<IEnumerable<MeasurementGraphStreamInfo>> IInfoRepositoryAsync.GetMeasurementGraphStreamInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementGraphStreamInfoListByIds(ids);
        }

        Task<IEnumerable<MeasurementGraphStreamInfo>> IInfoRepositoryAsync.GetAllMeasurementGraphStreamInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementGraphStreamInfos();
        }

        /// <summary>
        /// Takes a stream id and returns that stream's axis records as a list, not a single record.
        /// </summary>
        Task<IEnumerable<MeasurementGraphStreamAxisInfo>> IInfoRepositoryAsync.GetMeasurementGraphStreamAxisInfoForStream(int streamId)
        {
            return DataDisplayInfosAsync.GetMeasurementGraphStreamAxisInfoForStream(streamId);
        }

        Task<MeasurementGraphInfo> IInfoRepositoryAsync.GetMeasurementGraphInfoById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementGraphInfoById(id);
        }

        Task<IEnumerable<MeasurementGraphInfo>> IInfoRepositoryAsync.GetMeasurementGraphInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementGraphInfoListByIds(ids);
        }

        Task<IEnumerable<MeasurementGraphInfo>> IInfoRepositoryAsync.GetAllMeasurementGraphInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementGraphInfos();
        }

        Task<IMeasurementInfo> IInfoRepositoryAsync.GetMeasurementInfoById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementInfoById(id);
        }

        Task<IEnumerable<IMeasurementInfo>> IInfoRepositoryAsync.GetMeasurementInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementInfoListByIds(ids);
        }

        Task<IMeasurementInfo> IInfoRepositoryAsync.GetMeasurementInfoByName(string name)
        {
            return DataDisplayInfosAsync.GetMeasurementInfoByName(name);
        }

        Task<IEnumerable<IMeasurementInfo>> IInfoRepositoryAsync.GetMeasurementInfoListByNames(params string[] names)
        {
            return DataDisplayInfosAsync.GetMeasurementInfoListByNames(names);
        }

        Task<IEnumerable<IMeasurementInfo>> IInfoRepositoryAsync.GetAllMeasurementInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementInfos();
        }

        Task<IMeasurementInspectionInfo> IInfoRepositoryAsync.GetMeasurementInspectionById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionById(id);
        }

        Task<IEnumerable<IMeasurementInspectionInfo>> IInfoRepositoryAsync.GetMeasurementInspectionInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionInfoListByIds(ids);
        }

        Task<IMeasurementInspectionInfo> IInfoRepositoryAsync.GetMeasurementInspectionByName(string name)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionByName(name);
        }

        Task<IEnumerable<IMeasurementInspectionInfo>> IInfoRepositoryAsync.GetMeasurementInspectionInfoListByNames(params string[] names)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionInfoListByNames(names);
        }

        Task<IEnumerable<IMeasurementInspectionInfo>> IInfoRepositoryAsync.GetAllMeasurementInspectionInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementInspectionInfos();
        }

        Task<IMeasurementInspectionDataTypeInfo> IInfoRepositoryAsync.GetMeasurementInspectionDataTypeById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionDataTypeById(id);
        }

        Task<IEnumerable<IMeasurementInspectionDataTypeInfo>> IInfoRepositoryAsync.GetMeasurementInspectionDataTypeInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionDataTypeInfoListByIds(ids);
        }

        Task<IEnumerable<IMeasurementInspectionDataTypeInfo>> IInfoRepositoryAsync.GetAllMeasurementInspectionDataTypeInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementInspectionDataTypeInfos();
        }

        Task<IMeasurementInspectionDataTypePredefinedValueInfo> IInfoRepositoryAsync.GetMeasurementInspectionDataTypePredefinedValueById(int id)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionDataTypePredefinedValueById(id);
        }

        Task<IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo>> IInfoRepositoryAsync.GetMeasurementInspectionDataTypePredefinedValueInfoListByIds(List<int> ids)
        {
            return DataDisplayInfosAsync.GetMeasurementInspectionDataTypePredefinedValueInfoListByIds(ids);
        }

        Task<IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo>> IInfoRepositoryAsync.GetAllMeasurementInspectionDataTypePredefinedValueInfos()
        {
            return DataDisplayInfosAsync.GetAllMeasurementInspectionDataTypePredefinedValueInfos();
        }

        /// <summary>
        /// Returns the same group object on every read, created in the constructor, so callers may
        /// cache it.
        /// </summary>
        IInfoGroupAsync IInfoRepositoryAsync.Measurement
        {
            get
            {
                return this.measurement;
            }
        }

        /// <summary>
        /// Declared after use, which C# allows. Readonly, so it is never replaced after
        /// construction.
        /// </summary>
        private readonly IInfoGroupAsync measurement;

        /// <summary>
        /// Maps a requested element type to one of the repository's measurement "get all" calls.
        /// Because it holds only the interface reference, a group built for any
        /// IInfoRepositoryAsync makes its calls through that repository.
        /// </summary>
        internal class MeasurementGroupAsync : IInfoGroupAsync
        {
            /// <summary>
            /// Set once in the constructor. In this class it is always the owning repository,
            /// passed in as this.
            /// </summary>
            private readonly IInfoRepositoryAsync repository;

            public MeasurementGroupAsync(IInfoRepositoryAsync repository)
            {
                this.repository = repository;
            }

            /// <summary>
            /// Compares typeof(TInfo) by exact equality, not assignability, so only the listed
            /// types are accepted. For example, GetListAsync&lt;IParameterInfo&gt;() calls
            /// GetAllMeasurementParameterInfos and OfType keeps every non-null element.
            /// GetListAsync&lt;ParameterInfo&gt;() makes the same call but keeps only elements
            /// whose runtime type is ParameterInfo or derives from it. A request for object or
            /// another base type matches no branch and throws.
            /// </summary>
            public async Task<IEnumerable<TInfo>> GetListAsync<TInfo>()
            {
                var typeInfo = typeof(TInfo);
                IEnumerable<TInfo> ret;

                // Only the first three branches accept both the concrete class and its interface.
                // The later branches accept only the concrete class, so
                // GetListAsync<IMeasurementInfo>() reaches the else branch and throws.
                if ((typeInfo == typeof(ParameterInfo)) || (typeInfo == typeof(IParameterInfo)))
                {
                    var infos = await this.repository.GetAllMeasurementParameterInfos();
                    // OfType is deferred, so the type filter runs each time the returned sequence
                    // is enumerated, not here. Null elements in the fetched list are dropped as
                    // well.
                    ret = infos.OfType<TInfo>();
                }
                else if ((typeInfo == typeof(MeasurementResultLimitInfo)) || (typeInfo == typeof(IMeasurementResultLimitInfo)))
                {
                    // Same pattern for result limits. The awaited list is fetched once per call,
                    // and the filter applies to that one list.
                    var infos = await this.repository.GetAllMeasurementResultLimitInfos();
                    ret = infos.OfType<TInfo>();
                }
                else if ((typeInfo == typeof(MeasurementResultInfo)) || (typeInfo == typeof(IMeasurementResultInfo)))
                {
                    var infos = await this.repository.GetAllMeasurementResultInfos();
                    ret = infos.OfType<TInfo>();
                }
                else if (typeInfo == typeof(MeasurementGraphStreamInfo))
                {
                    // The graph stream branch matches only the concrete
                    // MeasurementGraphStreamInfo, which is also the element type the repository
                    // member returns.
                    var infos = await this.repository.GetAllMeasurementGraphStreamInfos();
                    ret = infos.OfType<TInfo>();
                }
                else if (typeInfo == typeof(MeasurementGraphInfo))
                {
                    var infos = await this.repository.GetAllMeasurementGraphInfos();
                    ret = infos.OfType<TInfo>();
                }
                else if (typeInfo == typeof(MeasurementInfo))
                {
                    // MeasurementInfo requests go to the measurement list. An IMeasurementInfo
                    // request is not routed here.
                    var infos = await this.repository.GetAllMeasurementInfos();
                    ret = infos.OfType<TInfo>();
                }
                else if (typeInfo == typeof(MeasurementInspectionDataTypePredefinedValueInfo))
                {
                    // The branches test distinct types with equality, so at most one matches and
                    // their order does not change which list is fetched.
                    var infos = await this.repository.GetAllMeasurementInspectionDataTypePredefinedValueInfos();
                    ret = infos.OfType<TInfo>();
                }
                else if (typeInfo == typeof(MeasurementInspectionDataTypeInfo))
                {
                    var infos = await this.repository.GetAllMeasurementInspectionDataTypeInfos();
                    ret = infos.OfType<TInfo>();
                }
                else if (typeInfo == typeof(MeasurementInspectionInfo))
                {
                    var infos = await this.repository.GetAllMeasurementInspectionInfos();
                    ret = infos.OfType<TInfo>();
                }
                else
                {
                    // Because the method is async, this exception is stored in the returned task
                    // and thrown when the caller awaits it. The message uses Type.Name, which
                    // excludes the namespace.
                    throw new Exception("The repository does not contain information of type " + typeof(TInfo).Name + ".");
                }

                // Returns the lazy OfType sequence. Callers that enumerate it more than once
                // re-run the filter over the same fetched list.
                return ret;
            }
        }
    }
}
