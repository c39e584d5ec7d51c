/*
 * Walks a tree of structure objects and counts how many of the nodes whose BaseId is in a fixed
 * set are tested, passed and failed, together with the span of their evaluation start dates and an
 * overall status. Generate creates an instance per root and runs For, which calls
 * CalculateRecursive down the tree and fills the counters as each child returns, then computes the
 * error rate. A root with a status but no counted descendants is turned into a one-node result by
 * GetNormalizedLeafAnalysis, and several roots are merged with Add. The counters are mutable
 * instance state, so one instance serves a single traversal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ddr;
using Ion.Sdk.Shared;


namespace Ion.Sdk.Idi
    {
    public partial class RiskAnalysis
        {
        /// <summary>
        /// BaseId values of the nodes that are counted, date-filtered and given a status; other
        /// nodes are only traversed.
        /// </summary>
        private readonly HashSet<int> relevantStructureObjectIDs = new HashSet<int>
            {
            35,
            42,
            76,
            78,
            80,
            82,
            125,
            };


        public int Total { get; private set; }
        public int Tested { get; private set; }
        public int Passes { get; private set; }
        public int Fails { get; private set; }
        public double? ErrorRatePercent { get; private set; }

        public DateTime? EvaluationDateStart { get; private set; }
        public DateTime? EvaluationDateEnd { get; private set; }

        public GeneralStatus? Status { get; private set; }

        private readonly Filter? filter;



        /// <summary>
        /// A null filter becomes an empty window, which MatchesWithFilter treats as matching every
        /// node.
        /// </summary>
        private RiskAnalysis(Filter filter = default)
            {
            this.filter = filter ?? new Filter(null, null);
            }


        /// <summary>
        /// Widens the evaluation span to include the given time, storing date parts only. Example:
        /// 10 Mar 14:00 sets start and end to 10 Mar; 8 Mar 09:00 then lowers start to 8 Mar; 10
        /// Mar 15:00 leaves end at 10 Mar, since the raised end is cut to its date. The loop
        /// assigns at most once, because the assigned date is never later than the value.
        /// </summary>
        private void UpdateEvaluationDates(DateTime? dateTime)
            {
            if (!dateTime.HasValue)
                return;

            if (EvaluationDateStart == null)
                EvaluationDateStart = dateTime.Value.Date;

            if (EvaluationDateEnd == null)
                EvaluationDateEnd = dateTime.Value.Date;

            while (EvaluationDateStart != null)
                if ((DateTime)EvaluationDateStart > dateTime.Value)
                    EvaluationDateStart = dateTime.Value.Date;
                else
                    break;

            if (EvaluationDateEnd == null || (DateTime)EvaluationDateEnd < EvaluationDateStart)
                EvaluationDateEnd = EvaluationDateStart;

            if (EvaluationDateEnd != null)
                if ((DateTime)EvaluationDateEnd < dateTime.Value)
                    EvaluationDateEnd = dateTime.Value.Date;
            }

        /// <summary>
        /// Bounds are inclusive and compared with the full time, so a node passes when DateFrom
        /// &lt;= time &lt;= DateTo. A node without a start date is kept only when the filter is
        /// disabled or has no bounds.
        /// </summary>
        private bool MatchesWithFilter(DateTime? dateTime)
            {
            if (filter.Disabled)
                return true;

            if (filter.DateFrom is null && filter.DateTo is null)
                return true;

            if (!dateTime.HasValue)
                return false;

            if (filter.DateFrom is not null)
                if (DateTime.Compare(filter.DateFrom.Value, dateTime.Value) > 0)
                    return false;

            if (filter.DateTo is not null)
                if (DateTime.Compare(filter.DateTo.Value, dateTime.Value) < 0)
                    return false;

            return true;
            }

        private async Task<RiskAnalysis> For(StructureObject structureObject)
            {
            Status = await CalculateRecursive(structureObject);

            UpdateErrorRate();

            return this;
            }

        /// <summary>
        /// Returns the aggregated status for a node in the set and null for any other node, while
        /// adding each counted child to this instance's totals. Status precedence is Failed over
        /// Passed over NotTested.
        /// </summary>
        private async Task<GeneralStatus?> CalculateRecursive(StructureObject structureObject)
            {
            if (relevantStructureObjectIDs.Contains(structureObject.BaseId))
                {
                DateTime? startDateTime = null;

                if (IdiExtensions.Get(structureObject.Parameters, "Date_StartEvaluation")?.Value is not null)
                    if (Ion.Sdk.Shared.DateTimeParseFactory.TryParseDateTimeExact(await IdiExtensions.Get(structureObject.Parameters, "Date_StartEvaluation").Value.GetTextAsync(), out var startDateTimeOut))
                        startDateTime = startDateTimeOut;

                // A filtered-out node returns null before its tests and children are visited, so
                // its whole subtree is left out of the counts.
                if (!MatchesWithFilter(startDateTime))
                    return null;

                UpdateEvaluationDates(startDateTime);
                }

            var status = GeneralStatus.NotTested;

            foreach (var test in structureObject.Tests)
                {
                var state = await GetTestStatus(test);

                // Stops at the first failed test, since nothing outranks Failed.
                if (state == GeneralStatus.Failed)
                    {
                    status = GeneralStatus.Failed;
                    break;
                    }

                if (state == GeneralStatus.Passed)
                    status = GeneralStatus.Passed;
                }

            var children = await structureObject.GetChildrenAsync();

            // Children are still traversed after a failure so that their counts are recorded.
            foreach (var childStructureObject in children)
                {
                var stateRecursive = await CalculateRecursive(childStructureObject);

                // A child outside the set, or one removed by the filter, returns null and affects
                // neither the counts nor this node's status, although its own descendants were
                // already counted during its call.
                if (stateRecursive is not null)
                    {
                    if (relevantStructureObjectIDs.Contains(childStructureObject.BaseId))
                        {
                        Total++;
                        if (stateRecursive is GeneralStatus.Passed or GeneralStatus.Failed)
                            {
                            Tested++;
                            }

                        if (stateRecursive == GeneralStatus.Failed)
                            {
                            Fails++;
                            }
                        else if (stateRecursive == GeneralStatus.Passed)
                            Passes++;
                        }

                    if (status != GeneralStatus.Failed)
                        {
                        if (stateRecursive == GeneralStatus.Failed)
                            status = GeneralStatus.Failed;
                        else if (stateRecursive == GeneralStatus.Passed)
                            status = GeneralStatus.Passed;
                        }
                    }
                }

            return relevantStructureObjectIDs.Contains(structureObject.BaseId) ? status : null;
            }

        private async Task<GeneralStatus> GetTestStatus(ITest test)
            {
            // Nested AutoSequence tests are resolved recursively, single tests report their
            // measurement status, inspections their own status, and any other test type counts as
            // not tested.
            if (test is not AutoSequence sequence)
                {
                if (test is SingleTest singleTest)
                    return singleTest.Measurement.Status;
                if (test is IInspection inspection)
                    return inspection.Status;
                return GeneralStatus.NotTested;
                }

            var status = GeneralStatus.NotTested;

            foreach (var childTest in sequence.Tests)
                {
                var state = await GetTestStatus(childTest);

                if (state == GeneralStatus.Failed)
                    {
                    return GeneralStatus.Failed;
                    }

                if (state == GeneralStatus.Passed)
                    status = GeneralStatus.Passed;
                }

            return status;
            }

        /// <summary>
        /// Sums the counters and merges the other span into this one, so the result runs from the
        /// earliest start to the latest end. Example: this covering 5–7 Mar and other 1–3 Mar gives
        /// 1–7 Mar.
        /// </summary>
        private void Add(RiskAnalysis other)
            {
            Total += other.Total;

            Tested += other.Tested;
            Fails += other.Fails;
            Passes += other.Passes;

            var startDateTime = other.EvaluationDateStart;

            if (startDateTime is not null)
                {
                EvaluationDateStart ??= startDateTime;

                if ((DateTime)EvaluationDateStart > startDateTime)
                    {
                    if (EvaluationDateEnd == null || (DateTime)EvaluationDateEnd < EvaluationDateStart)
                        EvaluationDateEnd = EvaluationDateStart;

                    EvaluationDateStart = startDateTime;
                    }
                else if (EvaluationDateEnd == null || (DateTime)EvaluationDateEnd < (DateTime)startDateTime)
                    {
                    EvaluationDateEnd = startDateTime;
                    }
                }

            var endDateTime = other.EvaluationDateEnd;

            if (endDateTime is null)
                return;

            EvaluationDateEnd ??= endDateTime;

            if ((DateTime)EvaluationDateEnd < (DateTime)endDateTime)
                EvaluationDateEnd = endDateTime;
            }

        private RiskAnalysis UpdateErrorRate()
            {
            // Example: 1 fail out of 4 tested gives 25.0; with no tested nodes the rate is null
            // instead of a division by zero.
            ErrorRatePercent = Tested > 0 ? (double)Fails / Tested * 100.0 : null;

            return this;
            }


        public static async Task<RiskAnalysis> Generate(StructureObject structureObject, Filter filter = default)
            {
            // The rate is computed again because normalization can return a new instance whose
            // rate is unset.
            var analysis = GetNormalizedLeafAnalysis(await new RiskAnalysis(filter).For(structureObject));

            analysis.UpdateErrorRate();

            return analysis;
            }

        public static async Task<RiskAnalysis> Generate(IEnumerable<StructureObject> structureObjects, Filter filter = default)
            {
            var analysis = new RiskAnalysis(filter);

            // Each root gets its own instance so the concurrent traversals do not share counters;
            // the results are merged one after another afterwards.
            var list = await Task.WhenAll(structureObjects.Select(structureObject => new RiskAnalysis(filter).For(structureObject)));

            foreach (var item in list)
                analysis.Add(GetNormalizedLeafAnalysis(item));

            analysis.UpdateErrorRate();
            return analysis;
            }

        /// <summary>
        /// Returns the source unchanged when it counted any descendant or its root is outside the
        /// set or filtered out. Otherwise the root itself becomes the single counted node; a root
        /// with status Passed gives Total 1, Tested 1, Passes 1, Fails 0. The new instance has no
        /// Status and an empty filter.
        /// </summary>
        private static RiskAnalysis GetNormalizedLeafAnalysis(RiskAnalysis source)
            {
            if (source.Total > 0 || source.Status is null)
                return source;

            var analysis = new RiskAnalysis
                {
                Total = 1,
                Tested = source.Status is not GeneralStatus.NotTested ? 1 : 0,
                Passes = source.Status is GeneralStatus.NotTested or GeneralStatus.Failed ? 0 : 1,
                Fails = source.Status is GeneralStatus.Failed ? 1 : 0,
                EvaluationDateStart = source.EvaluationDateStart,
                EvaluationDateEnd = source.EvaluationDateEnd
                };

            return analysis;
            }
        }
    }
