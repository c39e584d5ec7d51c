/*
 * Serves a fixed set of reference-data lists, each copied from the matching static list on
 * DataDisplayInfos the first time it is read and then reused for the life of the instance. Every
 * list is reached only through the explicit IInfoRepository members, which just unwrap the
 * matching Lazy field. A static default instance is created with the type and can be replaced
 * through Default, which rejects null. The nested MeasurementGroup lets callers ask for
 * measurement data by element type: it picks one of the repository's lists from a type-keyed table
 * and filters it with OfType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    [Obsolete( "Use InfoRepositoryAsync" )]
    internal sealed class InfoRepository : IInfoRepository
    {
        /// <summary>
        /// Built when the type is first initialized and replaced only through the Default setter;
        /// the field is not readonly so that setter can assign it.
        /// </summary>
        private static IInfoRepository defaultRepository = new InfoRepository();
        /// <summary>
        /// One group per repository, created in the constructor and returned unchanged by the
        /// Measurement property.
        /// </summary>
        private readonly IInfoGroup measurementGroup;
        /// <summary>
        /// Each Lazy built from a factory alone uses the default thread-safe mode, so concurrent
        /// first reads run the copy once and all readers get the same List instance.
        /// </summary>
        private readonly Lazy<List<IFuseInfo>> fuseInfoList;
        private readonly Lazy<List<IFuseTypeInfo>> fuseTypeInfoList;
        private readonly Lazy<List<InstrumentInfo>> instrumentInfoList;
        private readonly Lazy<List<InstrumentVariantInfo>> instrumentVariantInfoList;
        private readonly Lazy<List<LanguageInfo>> languageInfoList;
        private readonly Lazy<List<MeasurementGraphInfo>> measurementGraphInfoList;
        private readonly Lazy<List<MeasurementGraphStreamInfo>> measurementGraphStreamInfoList;
        private readonly Lazy<List<IMeasurementInfo>> measurementInfoList;
        private readonly Lazy<List<IMeasurementInspectionInfo>> measurementInspectionInfoList;
        private readonly Lazy<List<MeasurementInspectionDataTypeInfo>> measurementInspectionDataTypeInfoList;
        private readonly Lazy<List<MeasurementInspectionDataTypePredefinedValueInfo>> measurementInspectionDataTypePredefinedValueInfoList;
        /// <summary>
        /// Filled from MeasurementParameterInfoList, a different source from parameterInfoList
        /// below even though both hold ParameterInfo.
        /// </summary>
        private readonly Lazy<List<ParameterInfo>> measurementParameterInfoList;
        private readonly Lazy<List<MeasurementResultInfo>> measurementResultInfoList;
        private readonly Lazy<List<MeasurementResultLimitInfo>> measurementResultLimitInfoList;
        private readonly Lazy<List<ParameterInfo>> parameterInfoList;
        private readonly Lazy<List<ParameterValueTypeInfo>> parameterValueTypeInfoList;
        private readonly Lazy<List<ProfileParameterInfo>> profileParameterInfoList;
        private readonly Lazy<List<RegionInfo>> regionInfoList;
        private readonly Lazy<List<IStructureObjectInfo>> structureObjectInfoList;
        private readonly Lazy<List<IUnitInfo>> unitInfoList;
        private readonly Lazy<List<IUnitPrefixInfo>> unitPrefixInfoList;


        /// <summary>
        /// No DataDisplayInfos list is touched here; only the factories are stored, so construction
        /// stays cheap and a source list is read only when its property is first used.
        /// </summary>
        public InfoRepository()
        {
            // Handing out this before the Lazy fields below are assigned works because
            // MeasurementGroup only stores the reference and reads lists later, inside GetList.
            this.measurementGroup = new MeasurementGroup( this );
            // new List<T>(source) copies the element references at first access, so later changes
            // to the source list are not seen by this instance.
            this.fuseInfoList = new Lazy<List<IFuseInfo>>( () => new List<IFuseInfo>( Ion.Sdk.Ddr.DataDisplayInfos.FuseInfoList ) );
            this.fuseTypeInfoList = new Lazy<List<IFuseTypeInfo>>( () => new List<IFuseTypeInfo>( Ion.Sdk.Ddr.DataDisplayInfos.FuseTypeInfoList ) );
            this.instrumentInfoList = new Lazy<List<InstrumentInfo>>( () => new List<InstrumentInfo>( Ion.Sdk.Ddr.DataDisplayInfos.InstrumentInfoList ) );
            this.instrumentVariantInfoList = new Lazy<List<InstrumentVariantInfo>>( () => new List<InstrumentVariantInfo>( Ion.Sdk.Ddr.DataDisplayInfos.InstrumentVariantInfoList ) );
            this.languageInfoList = new Lazy<List<LanguageInfo>>( () => new List<LanguageInfo>( Ion.Sdk.Ddr.DataDisplayInfos.LanguageInfoList ) );
            this.measurementGraphInfoList = new Lazy<List<MeasurementGraphInfo>>( () => new List<MeasurementGraphInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementGraphInfoList ) );
            this.measurementGraphStreamInfoList = new Lazy<List<MeasurementGraphStreamInfo>>( () => new List<MeasurementGraphStreamInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementGraphStreamInfoList ) );
            this.measurementInfoList = new Lazy<List<IMeasurementInfo>>( () => new List<IMeasurementInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementInfoList ) );
            this.measurementInspectionInfoList = new Lazy<List<IMeasurementInspectionInfo>>( () => new List<IMeasurementInspectionInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementInspectionInfoList ) );
            this.measurementInspectionDataTypeInfoList = new Lazy<List<MeasurementInspectionDataTypeInfo>>( () => new List<MeasurementInspectionDataTypeInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementInspectionDataTypeInfoList ) );
            this.measurementInspectionDataTypePredefinedValueInfoList = new Lazy<List<MeasurementInspectionDataTypePredefinedValueInfo>>( () => new List<MeasurementInspectionDataTypePredefinedValueInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementInspectionDataTypePredefinedValueInfoList ) );
            this.measurementParameterInfoList = new Lazy<List<ParameterInfo>>( () => new List<ParameterInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementParameterInfoList ) );
            this.measurementResultInfoList = new Lazy<List<MeasurementResultInfo>>( () => new List<MeasurementResultInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementResultInfoList ) );
            this.measurementResultLimitInfoList = new Lazy<List<MeasurementResultLimitInfo>>( () => new List<MeasurementResultLimitInfo>( Ion.Sdk.Ddr.DataDisplayInfos.MeasurementResultLimitInfoList ) );
            this.parameterInfoList = new Lazy<List<ParameterInfo>>( () => new List<ParameterInfo>( Ion.Sdk.Ddr.DataDisplayInfos.ParameterInfoList ) );
            this.parameterValueTypeInfoList = new Lazy<List<ParameterValueTypeInfo>>( () => new List<ParameterValueTypeInfo>( Ion.Sdk.Ddr.DataDisplayInfos.ParameterValueTypeInfoList ) );
            this.profileParameterInfoList = new Lazy<List<ProfileParameterInfo>>( () => new List<ProfileParameterInfo>( Ion.Sdk.Ddr.DataDisplayInfos.ProfileParameterInfoList ) );
            this.regionInfoList = new Lazy<List<RegionInfo>>( () => new List<RegionInfo>( Ion.Sdk.Ddr.DataDisplayInfos.RegionInfoList ) );
            this.structureObjectInfoList = new Lazy<List<IStructureObjectInfo>>( () => new List<IStructureObjectInfo>( Ion.Sdk.Ddr.DataDisplayInfos.StructureObjectInfoList ) );
            this.unitInfoList = new Lazy<List<IUnitInfo>>( () => new List<IUnitInfo>( Ion.Sdk.Ddr.DataDisplayInfos.UnitInfoList ) );
            this.unitPrefixInfoList = new Lazy<List<IUnitPrefixInfo>>( () => new List<IUnitPrefixInfo>( Ion.Sdk.Ddr.DataDisplayInfos.UnitPrefixInfoList ) );
        }


        /// <summary>
        /// First read runs the factory and copies the source; every later read returns that same
        /// cached List, typed as IEnumerable.
        /// </summary>
        IEnumerable<IFuseInfo> IInfoRepository.FuseInfoList
        {
            get { return this.fuseInfoList.Value; }
        }


        IEnumerable<IFuseTypeInfo> IInfoRepository.FuseTypeInfoList
        {
            get { return this.fuseTypeInfoList.Value; }
        }


        IEnumerable<InstrumentInfo> IInfoRepository.InstrumentInfoList
        {
            get { return this.instrumentInfoList.Value; }
        }


        IEnumerable<InstrumentVariantInfo> IInfoRepository.InstrumentVariantInfoList
        {
            get { return this.instrumentVariantInfoList.Value; }
        }


        IEnumerable<LanguageInfo> IInfoRepository.LanguageInfoList
        {
            get { return this.languageInfoList.Value; }
        }


        IEnumerable<MeasurementGraphInfo> IInfoRepository.MeasurementGraphInfoList
        {
            get { return this.measurementGraphInfoList.Value; }
        }


        IEnumerable<MeasurementGraphStreamInfo> IInfoRepository.MeasurementGraphStreamInfoList
        {
            get { return this.measurementGraphStreamInfoList.Value; }
        }


        IEnumerable<IMeasurementInfo> IInfoRepository.MeasurementInfoList
        {
            get { return this.measurementInfoList.Value; }
        }


        IEnumerable<IMeasurementInspectionInfo> IInfoRepository.MeasurementInspectionInfoList
        {
            get { return this.measurementInspectionInfoList.Value; }
        }


        IEnumerable<MeasurementInspectionDataTypeInfo> IInfoRepository.MeasurementInspectionDataTypeInfoList
        {
            get { return this.measurementInspectionDataTypeInfoList.Value; }
        }


        IEnumerable<MeasurementInspectionDataTypePredefinedValueInfo> IInfoRepository.MeasurementInspectionDataTypePredefinedValueInfoList
        {
            get { return this.measurementInspectionDataTypePredefinedValueInfoList.Value; }
        }


        IEnumerable<ParameterInfo> IInfoRepository.MeasurementParameterInfoList
        {
            get { return this.measurementParameterInfoList.Value; }
        }


        IEnumerable<MeasurementResultInfo> IInfoRepository.MeasurementResultInfoList
        {
            get { return this.measurementResultInfoList.Value; }
        }


        IEnumerable<MeasurementResultLimitInfo> IInfoRepository.MeasurementResultLimitInfoList
        {
            get { return this.measurementResultLimitInfoList.Value; }
        }


        IEnumerable<ParameterInfo> IInfoRepository.ParameterInfoList
        {
            get { return this.parameterInfoList.Value; }
        }


        IEnumerable<ParameterValueTypeInfo> IInfoRepository.ParameterValueTypeInfoList
        {
            get { return this.parameterValueTypeInfoList.Value; }
        }


        IEnumerable<ProfileParameterInfo> IInfoRepository.ProfileParameterInfoList
        {
            get { return this.profileParameterInfoList.Value; }
        }


        IEnumerable<RegionInfo> IInfoRepository.RegionInfoList
        {
            get { return this.regionInfoList.Value; }
        }


        IEnumerable<IStructureObjectInfo> IInfoRepository.StructureObjectInfoList
        {
            get { return this.structureObjectInfoList.Value; }
        }


        IEnumerable<IUnitInfo> IInfoRepository.UnitInfoList
        {
            get { return this.unitInfoList.Value; }
        }


        IEnumerable<IUnitPrefixInfo> IInfoRepository.UnitPrefixInfoList
        {
            get { return this.unitPrefixInfoList.Value; }
        }


        /// <summary>
        /// Not cached: each read goes straight to DataDisplayInfos.VersionInfo, unlike the list
        /// properties.
        /// </summary>
        string IInfoRepository.VersionInfo
        {
            get { return DataDisplayInfos.VersionInfo; }
        }


        /// <summary>
        /// Always the instance built in the constructor, so state held by the group is shared by
        /// every caller of this repository.
        /// </summary>
        IInfoGroup IInfoRepository.Measurement
        {
            get { return this.measurementGroup; }
        }


        /// <summary>
        /// Process-wide shared instance; the setter swaps the whole reference, and code that
        /// already read the old value keeps using it.
        /// </summary>
        internal static IInfoRepository Default
        {
            get { return defaultRepository; }
            set {
                var repository = value;
                // A null value throws ArgumentNullException naming "value" before any assignment,
                // so the previous default stays in place.
                if ( value == null ) {
                    throw new ArgumentNullException( "value" );
                }

                defaultRepository = repository;
            }
        }


        /// <summary>
        /// Routes a generic list request to one of the repository's measurement lists, chosen by
        /// the exact requested element type.
        /// </summary>
        internal class MeasurementGroup : IInfoGroup
        {
            private readonly IInfoRepository repository;
            /// <summary>
            /// Keys are element types; each value reads one list from whatever repository it is
            /// given and returns it as a non-generic IEnumerable so lists of different element
            /// types fit one table.
            /// </summary>
            private readonly Dictionary<Type, Func<IInfoRepository, System.Collections.IEnumerable>> measurementInfosByType;

            public MeasurementGroup( IInfoRepository repository )
            {
                // Lookup is by exact Type, so only these nine types are accepted: asking for any
                // other type, including a base interface, a derived class, or an interface whose
                // class is the key (such as MeasurementInspectionInfo here), throws
                // KeyNotFoundException from the indexer. Because each lambda takes an
                // IInfoRepository, the explicit interface properties are reachable inside it.
                this.measurementInfosByType = new Dictionary<Type, Func<IInfoRepository, System.Collections.IEnumerable>>() {
                    { typeof( IParameterInfo ), x => x.MeasurementParameterInfoList },
                    { typeof( IMeasurementResultLimitInfo ), x => x.MeasurementResultLimitInfoList },
                    { typeof( IMeasurementResultInfo ), x => x.MeasurementResultInfoList },
                    { typeof( MeasurementGraphStreamInfo ), x => x.MeasurementGraphStreamInfoList },
                    { typeof( MeasurementGraphInfo ), x => x.MeasurementGraphInfoList },
                    { typeof( IMeasurementInfo ), x => x.MeasurementInfoList },
                    { typeof( MeasurementInspectionDataTypePredefinedValueInfo ), x => x.MeasurementInspectionDataTypePredefinedValueInfoList },
                    { typeof( MeasurementInspectionDataTypeInfo ), x => x.MeasurementInspectionDataTypeInfoList },
                    { typeof( MeasurementInspectionInfo ), x => x.MeasurementInspectionInfoList },
                };

                // The lambdas above do not capture this field; the repository is passed in at call
                // time in GetList, so assignment order here does not matter.
                this.repository = repository;
            }


            IEnumerable<TInfo> IInfoGroup.GetList<TInfo>()
            {
                // Example: GetList<IMeasurementResultInfo>() finds the IMeasurementResultInfo
                // entry, calls it with the stored repository, which reads
                // MeasurementResultInfoList and triggers the lazy copy on first use, then wraps
                // the list in OfType<IMeasurementResultInfo>(). OfType is deferred, so the filter
                // runs on each enumeration, and it drops null elements and any element not
                // assignable to TInfo.
                return this.measurementInfosByType[typeof( TInfo )]( this.repository ).OfType<TInfo>();
            }
        }
    }
}
