/*
 * Builds a read-only measurement and fills its limits, results and parameters from an
 * IciMeasurement, using the definitions in the measurement info. Each definition is kept only if
 * the region matches it, and main-list entries are also kept only if their id appears in the
 * source. Sync and async paths follow the same steps: limits, then results, then parameters. Each
 * step runs only while its collection is still empty, so a second call adds nothing to a filled
 * collection. Instances come from the static Create and CreateAsync factories, either from a given
 * info object or by looking up a measurement id in the shared info repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Measurements;

using IciCommonData = Ion.Sdk.Ici.Data.Common;

namespace Ion.Sdk.Idi
{
    /// <summary>Represents a valid measurement. A valid measurement has a complete collection of parameters, results and limits.</summary>
    internal class ValidMeasurement : Measurement
    {
        //--------------------------------------------------------------------------------------------------------------
        /// <inheritdoc/>
        public sealed override bool IsValid { get { return true; } }

        /// <inheritdoc/>
        /// <exception cref="NotSupportedException">Always.</exception>
        public override void ResetToDefault() => throw new NotSupportedException();

        /// <inheritdoc/>
        /// <exception cref="NotSupportedException">Always.</exception>
        public override Task ResetToDefaultAsync() => throw new NotSupportedException();

        /// <summary>Gets a value indicating whether this <see cref="ValidMeasurement"/> is modifiable.</summary>
        internal sealed override bool IsModifiable => false;

        /// <summary>Sets the status of a measurement. Used when creating a measurement from an IciMeasurement</summary>
        /// <param name="value">The new value of Status</param>
        internal void SetStatus(GeneralStatus value) => status = value;

        //--------------------------------------------------------------------------------------------------------------
        private ValidMeasurement(IMeasurementInfo measurementInfo, Region region) : base(measurementInfo, region)
        {
        }

        /// <summary>
        /// Turns each info into a member with the given factory and appends it in source order;
        /// when Info is null the list is left untouched.
        /// </summary>
        private void FillMembers<TInfo, TMember>(IEnumerable<TInfo> infoList,
            List<TMember> memberList, Func<TInfo, TMember> createMemberFunction) where TMember : IScriptedObjectProvider
        {
            if (Info != null)
                foreach (TInfo info in infoList)
                {
                    TMember member = createMemberFunction(info);
                    memberList.Add(member);
                }
        }

        /// <summary>
        /// Async twin of FillMembers: each creation is awaited before the next starts, so members
        /// are built one at a time and keep source order.
        /// </summary>
        private async Task FillMembersAsync<TInfo, TMember>(IEnumerable<TInfo> infoList,
            List<TMember> memberList, Func<TInfo, Task<TMember>> createMemberFunction) where TMember : IScriptedObjectProvider
        {
            if (Info != null)
                foreach (TInfo info in infoList)
                {
                    TMember member = await createMemberFunction(info);
                    memberList.Add(member);
                }
        }

        /// <summary>
        /// Fills only the collections that are still empty; ids present in the source decide which
        /// main-list definitions are kept.
        /// </summary>
        protected internal override void FillMembersFrom(object source)
        {
            IciMeasurement iciMeasurement = source as IciMeasurement;
            // A source of any other type, or null, leaves the measurement unchanged.
            if (iciMeasurement == null)
            {
                // invalid source object
                 return;
            }

            // When a Configurator is set, nothing is filled from the source.
            if (Configurator != null)
            {
                return;
            }

            // Duplicate chances to identify results in validator
            var resultInfoComparer = new InfoComparer<IMeasurementResultInfo>();
            var parameterInfoComparer = new InfoComparer<MeasurementParameter>();
            
            // Duplicate chances to identify limits in validator.codeef
            var limitInfoComparer = new InfoComparer<IMeasurementResultLimitInfo>();

            // Create limits
            if (limits.Count == 0)
            {
                var limitIds = new HashSet<int>(iciMeasurement.Limits.Select(a => a.LimitId));

                // Main-list limits must have an id listed in the source limits and match the
                // region.
                var validLimitInfos = Info.ResultLimitWithComparerInfoList.Select(a => a.LimitInfo)
                    .Where(a => limitIds.Contains(a.Id)).Where(a => Region.IsInRegion(a.SimpleRegionInfoList));

                // remove duplicates
                var distinctLimitInfos = validLimitInfos
                    .Union(Info.SubResultLimitWithComparerInfoList.Select(a => a.LimitInfo).Where(a => Region.IsInRegion(a.SimpleRegionInfoList)), limitInfoComparer)
                    .ToList()
                    .Where(a => !a.IsObsolete).GroupBy(a => new { a.Id }).Select(a => a.First());

                // Sub-result limits are filtered by region only, not by source id. Union with the
                // comparer merges the two lists, obsolete entries are dropped, and grouping by Id
                // keeps the first per id. Example: if the main list and the sub list both yield Id
                // 5, the main one survives, because Union and GroupBy keep first-seen order.
                FillMembers(distinctLimitInfos, limits, info => MeasurementResultLimit.Create(info, Region, this));
            }

            // Create results
            if (results.Count == 0)
            {
                var resultIds = new HashSet<int>(iciMeasurement.Results.Select(a => a.ResultId));

                var validResultInfos = Info.ResultInfoList.Where(a => resultIds.Contains(a.Id))
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList));
                var validSubResultInfos = Info.SubResultInfoList
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList));
                // Sub-results need only a region match; Union with the comparer drops sub-results
                // equal to a main result already taken. Unlike limits and parameters, obsolete
                // results are not filtered out.
                var distinctResultInfos = validResultInfos.Union(validSubResultInfos, resultInfoComparer);

                FillMembers(distinctResultInfos, results, info => MeasurementResult.Create(info, Region, this));
            }

            // Create parameters
            if (parameters.Count == 0)
            {
                var parameterIds = new HashSet<int>(iciMeasurement.Parameters.Select(a => a.ParameterId));

                // Main parameters must appear in the source, match the region and not be obsolete.
                List<IParameterInfo> parameters1 = Info.ParameterInfoList.Where(a => parameterIds.Contains(a.Id))
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList) && !a.IsObsolete).ToList();

                // Sub-parameters pass the same three filters as main parameters.
                List<IParameterInfo> parameters2 = Info.SubParameterInfoList.Where(a => parameterIds.Contains(a.Id))
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList) && !a.IsObsolete).ToList();

                var memberList = new List<MeasurementParameter>();
                // Main parameters are added first and marked available, and sub-parameters are
                // then marked unavailable. Distinct keeps the first match, so when both lists
                // yield an equal parameter, the available main one wins.
                FillMembers(parameters1, memberList, CreateMeasurementParameterFunction(true));
                FillMembers(parameters2, memberList, CreateMeasurementParameterFunction(false));
                parameters.AddRange(memberList.Distinct(parameterInfoComparer));
            }
            return;

            // Local factory that captures isAvailable, so one creation routine serves both
            // parameter lists with different availability flags.
            Func<IParameterInfo, MeasurementParameter> CreateMeasurementParameterFunction(bool isAvailable)
                => info =>
                {
                    MeasurementParameter measurementParameter = MeasurementParameter.Create(info, Region, this);
                    // The flag is set after creation, so it overrides whatever
                    // MeasurementParameter.Create assigned.
                    measurementParameter.IsAvailable = isAvailable;
                    return measurementParameter;
                };
        }

        /// <summary>
        /// Same result as FillMembersFrom, but every info lookup and member creation is awaited one
        /// after another.
        /// </summary>
        protected internal override async Task FillMembersFromAsync(object source)
        {
            IciMeasurement iciMeasurement = source as IciMeasurement;
            if (iciMeasurement == null)
            {
                // invalid source object
                return;
            }

            if (Configurator != null)
            {
                return;
            }

            // Duplicate chances to identify results in validator
            var resultInfoComparer = new InfoComparer<IMeasurementResultInfo>();
            var parameterInfoComparer = new InfoComparer<MeasurementParameter>();

            // Duplicate chances to identify limits in validator.codeef
            var limitInfoComparer = new InfoComparer<IMeasurementResultLimitInfo>();


            // Create limits
            if (limits.Count == 0)
            {
                var limitIds = new HashSet<int>(iciMeasurement.Limits.Select(a => a.LimitId));

                var validLimitInfos = new List<IMeasurementResultLimitInfo>();

                // Each limit info is fetched with its own awaited call, so the main and sub lists
                // are read sequentially.
                foreach (IMeasurementResultLimitWithComparerInfo info in Info.ResultLimitWithComparerInfoList)
                {
                    IMeasurementResultLimitInfo limitInfo = await info.GetLimitInfoAsync();
                    if (limitIds.Contains(limitInfo.Id) && Region.IsInRegion(limitInfo.SimpleRegionInfoList))
                    {
                        validLimitInfos.Add(limitInfo);
                    }
                }
                foreach (IMeasurementResultLimitWithComparerInfo info in Info.SubResultLimitWithComparerInfoList)
                {
                    IMeasurementResultLimitInfo limitInfo = await info.GetLimitInfoAsync();
                    // Here duplicates are found with a linear Exists and the comparer as entries
                    // arrive, doing the work that Union does in the sync path; main entries are
                    // collected first and so take precedence.
                    if (Region.IsInRegion(limitInfo.SimpleRegionInfoList) && !validLimitInfos.Exists(limit => limitInfoComparer.Equals(limit, limitInfo)))
                    {
                        validLimitInfos.Add(limitInfo);
                    }
                }

                // remove duplicates
                var distinctLimitInfos = validLimitInfos.Where(a => !a.IsObsolete).GroupBy(a => new { a.Id })
                    .Select(a => a.First());

                await FillMembersAsync(distinctLimitInfos, limits,
                        async info => await MeasurementResultLimit.CreateAsync(info, Region, this));
            }

            // Create results
            if (results.Count == 0)
            {
                var resultIds = new HashSet<int>(iciMeasurement.Results.Select(a => a.ResultId));

                // Both result lists are fetched asynchronously, then filtered and merged exactly
                // as in the sync path.
                var validResultInfos = (await Info.GetResultInfoListAsync()).Where(a => resultIds.Contains(a.Id))
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList));
                var validSubResultInfos = (await Info.GetSubResultInfoListAsync())
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList));
                var distinctResultInfos = validResultInfos.Union(validSubResultInfos, resultInfoComparer);

                await FillMembersAsync(distinctResultInfos, results,
                    async info => await MeasurementResult.CreateAsync(info, Region, this));
            }

            // Create parameters
            if (parameters.Count == 0)
            {
                var parameterIds = new HashSet<int>(iciMeasurement.Parameters.Select(a => a.ParameterId));

                // Each parameter list is awaited before its filter is applied; the filtering then
                // matches the sync path.
                var parameterInfoList = await Info.GetParameterInfoListAsync();
                List<IParameterInfo> parameters1 = parameterInfoList.Where(a => parameterIds.Contains(a.Id))
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList) && !a.IsObsolete).ToList();

                var subParameterInfoList = await Info.GetSubParameterInfoListAsync();
                List<IParameterInfo> parameters2 = subParameterInfoList.Where(a => parameterIds.Contains(a.Id))
                    .Where(a => Region.IsInRegion(a.SimpleRegionInfoList) && !a.IsObsolete).ToList();

                var memberList = new List<MeasurementParameter>();
                // Main parameters go first, marked available, so Distinct below keeps them over
                // equal sub-parameters.
                await FillMembersAsync(parameters1, memberList, CreateMeasurementParameterFunction(true));
                await FillMembersAsync(parameters2, memberList, CreateMeasurementParameterFunction(false));
                parameters.AddRange(memberList.Distinct(parameterInfoComparer));
            }
            return;

            // Async form of the local factory; availability is set only after CreateAsync
            // completes.
            Func<IParameterInfo, Task<MeasurementParameter>> CreateMeasurementParameterFunction(bool isAvailable)
                => async info =>
                {
                    MeasurementParameter measurementParameter =
                        await MeasurementParameter.CreateAsync(info, Region, this);
                    measurementParameter.IsAvailable = isAvailable;
                    return measurementParameter;
                };
        }

        //--------------------------------------------------------------------------------------------------------------
        // database

        [Obsolete("Use DataDisplayInfosAsync()")]
        private static IInfoRepository DataDisplayInfos => InfoRepository.Default;
        /// <summary>
        /// Async repository used by CreateAsync(int); the sync DataDisplayInfos above is marked
        /// obsolete in favour of it.
        /// </summary>
        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        //--------------------------------------------------------------------------------------------------------------
        /// <summary>Creates a measurement from the measurement information.</summary>
        /// <param name="measurementInfo">The measurement information.</param>
        /// <param name="region">The region.</param>
        public static ValidMeasurement Create(IMeasurementInfo measurementInfo, Region region)
            => new ValidMeasurement(measurementInfo, region);

        /// <summary>
        /// Nothing is awaited; the new instance is returned in an already completed task.
        /// </summary>
        public static Task<ValidMeasurement> CreateAsync(IMeasurementInfo measurementInfo, Region region)
            => Task.FromResult(new ValidMeasurement(measurementInfo, region));

        /// <summary>Creates a measurement from the measurement id.</summary>
        /// <param name="measurementId">The measurement id.</param>
        /// <param name="region">The region.</param>
        public static ValidMeasurement Create(int measurementId, Region region)
        {
            // First throws InvalidOperationException when no measurement info has the given id.
            return new ValidMeasurement(
                DataDisplayInfos.MeasurementInfoList.First(c => c.Id == measurementId), region);
        }

        public static async Task<ValidMeasurement> CreateAsync(int measurementId, Region region)
        {
            // The info comes from an awaited id lookup in the async repository, not from a scan of
            // the list.
            return new ValidMeasurement(
                await DataDisplayInfosAsync.GetMeasurementInfoById(measurementId), region);
        }
    }
}
