/*
 * Models one parameter of a structure object, built only through the static Create and CreateAsync
 * factories, which construct the object and then run Initialize or InitializeAsync. Its value info
 * list is filtered to entries whose region lists match the parameter's Region. That list is
 * memoised on the instance and also stored in a static MemoryCache keyed by parameter id and
 * region ids, so instances with the same key reuse one list. When the value data type id is 47,
 * initialization builds one nested parameter for each matching predefined value. Modifiability
 * follows the owning StructureObject.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.CommonModels;
using Microsoft.Extensions.Caching.Memory;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;


namespace Ion.Sdk.Idi
{
    [DebuggerDisplay("{Info.Name}")]
    public class StructureObjectParameter : ValueContainer<IParameterInfo>, IIdentifiableObject
    {
        /// <summary>
        /// Static, so every instance shares it. Entries are stored here with no expiration options,
        /// so the scan frequency does not remove them.
        /// </summary>
        private static readonly MemoryCache cache = new MemoryCache(new MemoryCacheOptions
        {
            ExpirationScanFrequency = TimeSpan.FromMinutes(1)
        });

        private readonly List<StructureObjectParameter> containedParameters;
        /// <summary>
        /// Null until first read by either the sync or the async getter. It then holds the
        /// region-filtered list.
        /// </summary>
        private List<IParameterValueInfo> parameterValueInfoList;
        /// <summary>
        /// Computed on the first read of AllowsCustomValues and reused afterwards.
        /// </summary>
        private bool? allowsCustomValues;

        int IIdentifiableObject.Id => BaseId;

        private string GetCacheKey()
        {
            // For example, info id 12 with region 3 and child region 0 gives "12-3-0".
            return $"{Info.Id}-{Region.RegionId}-{Region.ChildRegionId}";
        }

        protected override IEnumerable<IParameterValueInfo> GetParameterValueInfoList()
        {
            // Lookup order is the instance field, then the shared cache, then a fresh filter of
            // Info.ValueInfoList. The result is written to both the field and the cache.
            if (parameterValueInfoList != null) { return parameterValueInfoList; }

            var cacheKey = GetCacheKey();

            if (cache.TryGetValue(cacheKey, out List<IParameterValueInfo> value))
            {
                return parameterValueInfoList = value;
            }

            parameterValueInfoList = Info.ValueInfoList.Where(a => Region.IsInRegion(a.SimpleRegionInfoList)).ToList();
            cache.Set(cacheKey, parameterValueInfoList);

            return parameterValueInfoList;
        }


        /// <summary>
        /// Async counterpart that fetches through Info.GetValueInfoListAsync. It shares the field
        /// and cache with the sync getter, so whichever runs first fills them.
        /// </summary>
        protected override async Task<IEnumerable<IParameterValueInfo>> GetParameterValueInfoListAsync()
        {
            if (parameterValueInfoList != null) { return parameterValueInfoList; }

            var cacheKey = GetCacheKey();

            if (cache.TryGetValue(cacheKey, out List<IParameterValueInfo> value))
            {
                return parameterValueInfoList = value;
            }

            parameterValueInfoList = (await Info.GetValueInfoListAsync()).Where(a => Region.IsInRegion(a.SimpleRegionInfoList)).ToList();
            cache.Set(cacheKey, parameterValueInfoList);

            return parameterValueInfoList;
        }

        protected StructureObject StructureObject { get; }

        /// <summary>
        /// A null StructureObject makes the conditional access yield null, and null != false is
        /// true. So only a present owner that reports false blocks modification, besides a null
        /// Info.
        /// </summary>
        internal override bool IsModifiable =>
            Info != null &&
            StructureObject?.IsModifiable != false;

        public override bool AllowsCustomValues
        {
            get
            {
                if (allowsCustomValues == null)
                {
                    // A null Info makes the comparison null rather than false, so the first
                    // operand is true and Info.ValueInfoList is never reached. An empty value list
                    // also allows custom values even when the properties say false.
                    allowsCustomValues = !(Info?.ParameterProperties.AllowCustomValues == false)
                || !Info.ValueInfoList.Any();
                }

                return allowsCustomValues.Value;
            }
        }

        public IEnumerable<StructureObjectParameter> ContainedParameters => containedParameters;

        /// <summary>
        /// Private so that callers go through the factories, which always run initialization after
        /// construction.
        /// </summary>
        private StructureObjectParameter(IParameterInfo info,
            Region region,
            StructureObject structureObject)
            : base(info, region)
        {
            containedParameters = new List<StructureObjectParameter>();
            StructureObject = structureObject;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Only this data type id produces contained parameters; any other type leaves the list
            // empty.
            if (Info.ValueDataType.Id == 47)
            {
                var structureParameterInfoList = DataDisplayInfos.ParameterInfoList.ToList();
                // Entries that are not PredefinedValue are skipped. For each remaining value, the
                // first non-obsolete, in-region info whose id equals its ChildId is used. Values
                // with no such info add nothing.
                foreach (var predefinedValue in PredefinedValues.OfType<PredefinedValue>())
                {
                    var info = structureParameterInfoList.FirstOrDefault(a =>
                        !a.IsObsolete && predefinedValue.Info.ChildId == a.Id && Region.IsInRegion(a.SimpleRegionInfoList));
                    if (info == null) continue;

                    // Creation is recursive, so a child of the same data type builds its own
                    // contained parameters.
                    var containedParameterObject = Create(info, Region, StructureObject);
                    containedParameterObject.IsAvailable = true;
                    containedParameters.Add(containedParameterObject);
                }
            }
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            if ((await Info.GetValueDataTypeAsync()).Id == 47)
            {
                foreach (var value in PredefinedValues)
                {
                    if (value is PredefinedValue predefinedValue)
                    {
                        // Reads the structure parameter info list from the shared cache under a
                        // fixed key when present. Otherwise it loads it from the async repository.
                        if (!cache.TryGetValue("AllStructureParameterInfos", out List<IParameterInfo> structureParameterinfoList))
                        {
                            structureParameterinfoList = (await DataDisplayInfosAsync.GetAllStructureParameterInfos()).ToList();
                        }

                        var iParameterInfo = structureParameterinfoList.FirstOrDefault(a =>
                            !a.IsObsolete &&
                            predefinedValue.Info.ChildId == a.Id &&
                            Region.IsInRegion(a.SimpleRegionInfoList));

                        if (iParameterInfo != null)
                        {
                            var containedParameterObject = await CreateAsync(iParameterInfo, Region, StructureObject);
                            containedParameterObject.IsAvailable = true;
                            containedParameters.Add(containedParameterObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The sync factories and Initialize rely on this repository.
        /// </summary>
        [Obsolete("Use DataDisplayInfosAsync")]
        private static IInfoRepository DataDisplayInfos => InfoRepository.Default;

        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        public static StructureObjectParameter Create(int parameterId,
            Region region,
            StructureObject structureObject)
        {
            // First throws InvalidOperationException when no parameter info has the given id.
            return Create(DataDisplayInfos.ParameterInfoList
                .First(a => a.Id == parameterId), region, structureObject);
        }

        public static StructureObjectParameter Create(IParameterInfo parameterInfo,
            Region region,
            StructureObject structureObject)
        {
            var obj = new StructureObjectParameter(parameterInfo, region, structureObject);
            obj.Initialize();
            return obj;
        }

        public static async Task<StructureObjectParameter> CreateAsync(int parameterId,
            Region region,
            StructureObject structureObject)
        {
            var info = await DataDisplayInfosAsync.GetStructureParameterInfoById(parameterId);
            return await CreateAsync(info, region, structureObject);
        }

        public static async Task<StructureObjectParameter> CreateAsync(IParameterInfo parameterInfo,
            Region region,
            StructureObject structureObject)
        {
            var obj = new StructureObjectParameter(parameterInfo, region, structureObject);
            await obj.InitializeAsync();
            return obj;
        }

        /// <summary>
        /// Text is converted with ValueFromText before assignment. SetAsync does the same through
        /// SetValueAsync.
        /// </summary>
        public void Set(string value) => Value = ValueFromText(value);

        public Task SetAsync(string value) => SetValueAsync(ValueFromText(value));
    }
}
