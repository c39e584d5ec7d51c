/*
 * Builds the member collections of a modifiable measurement from its info. Limits, results and
 * parameters are filtered to the current region, then each one is created, attached to this
 * measurement and registered with the formula runner's scripted objects. The synchronous and
 * asynchronous paths do the same filtering and creation, but only the synchronous one clears the
 * scripted objects first and checks Info for null. Value changes reported by members go through
 * memberValueChangedCommand to OnParameterValueChanged. Internal setters replace whole lists and
 * raise property change for both the field name and the property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using IParameterInfoModified = Ion.Sdk.Ddr.IParameterInfo;

using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    using ValueEventArgs = Ion.Sdk.Idi.ValueChangedEventArgs;

    public partial class EmptyMeasurement : Measurement, ScriptedObject.IIndexProvider, IStatusObject, IRegionErrorInfo, IValueObserver
    {
        /// <summary>
        /// Its ScriptedObjects collection receives every member created below.
        /// </summary>
        readonly FormulaRunner formulaRunner;
        FuseConfigurator<IParameterInfoModified> parameterFuseConfigurator;
        FuseConfigurator<IMeasurementResultLimitInfo> limitFuseConfigurator;
        readonly bool errorRegionMismatched;

        /// <summary>
        /// Creates one member per info entry in enumeration order, appends it to memberList and
        /// registers it with the formula runner. If Info is null, nothing is enumerated or created,
        /// even when infoList has entries.
        /// </summary>
        void FillMembers<TInfo, TMember>(IEnumerable<TInfo> infoList, List<TMember> memberList, Func<TInfo, TMember> createMemberFunction)
            where TMember : IScriptedObjectProvider
        {
            if (Info == null)
                return;

            foreach (TInfo info in infoList)
            {
                TMember member = createMemberFunction(info);
                memberList.Add(member);
                formulaRunner.ScriptedObjects.Add(member);
            }
        }

        /// <summary>
        /// Awaits each creation before starting the next, so members are built one at a time and
        /// keep the order of infoList. Unlike the synchronous overload, it does not check Info for
        /// null.
        /// </summary>
        async Task FillMembersAsync<TInfo, TMember>(IEnumerable<TInfo> infoList, List<TMember> memberList, Func<TInfo, Task<TMember>> createMemberFunction)
            where TMember : IScriptedObjectProvider
        {
            foreach (TInfo info in infoList)
            {
                TMember member = await createMemberFunction(info);
                memberList.Add(member);
                formulaRunner.ScriptedObjects.Add(member);
            }
        }

        void FillMembers()
        {
            // Cleared first so that the runner holds only the members created in this pass.
            formulaRunner.ScriptedObjects.Clear();


            InfoComparer<IMeasurementResultLimitInfo> limitComparer = new InfoComparer<IMeasurementResultLimitInfo>();
            // Takes in-region results from both the main and the sub lists. Union drops entries
            // the comparer treats as equal and keeps the first one seen, so a main result wins
            // over an equal sub result. Obsolete results are not filtered out here.
            var resultList = Info.ResultInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)).Union(Info.SubResultInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)), new InfoComparer<IMeasurementResultInfo>());
            var chnParameters = Info.ParameterInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList) && !a.IsObsolete);
            var subParameters = Info.SubParameterInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList) && !a.IsObsolete);
            var measParameters = new List<MeasurementParameter>();
            InfoComparer<MeasurementParameter> parameterComparer = new InfoComparer<MeasurementParameter>();
            // Collects limit infos from both lists and removes obsolete ones. GroupBy on Id then
            // keeps only the first limit per Id, so limits the comparer sees as different still
            // collapse when their Ids match. For example, a main limit with Id 5 and a different
            // sub limit with Id 5 both survive Union, but only the main one is kept.
            var limitList = Info.ResultLimitWithComparerInfoList.Select(a => a.LimitInfo).Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)).Union(Info.SubResultLimitWithComparerInfoList.Select(a => a.LimitInfo).Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)), limitComparer).ToList().Where(a => !a.IsObsolete).GroupBy(a => a.Id).Select(a => a.FirstOrDefault()).ToList();

            // Each returned lambda keeps its own copy of the availability flag: channel parameters
            // get true and sub parameters get false.
            Func<IParameterInfo, MeasurementParameter> CreateMeasurementParameterFunction(bool available)
            {
                bool isAvailable = available;
                return info =>
                {
                    MeasurementParameter parameter = MeasurementParameter.Create(info, Region, this);
                    parameter.IsAvailable = isAvailable;
                    // Passes this measurement, which implements IValueObserver, so the member can
                    // report its value changes back here.
                    parameter.Attach(this);
                    return parameter;
                };
            }

            Func<IMeasurementResultInfo, MeasurementResult> createMeasurementResultFunction = a => {
                MeasurementResult result = MeasurementResult.Create(a, Region, this);
                result.Attach(this);
                return result;
            };

            Func<IMeasurementResultLimitInfo, MeasurementResultLimit> createMeasurementResultLimitFunction = a => {
                MeasurementResultLimit result = MeasurementResultLimit.Create(a, Region, this);
                result.Attach(this);
                return result;
            };

            // Members are created in this order: limits, results, channel parameters, then sub
            // parameters. The scripted objects end up in the same order.
            FillMembers(limitList, limits, createMeasurementResultLimitFunction);
            FillMembers(resultList, results, createMeasurementResultFunction);
            FillMembers(chnParameters, measParameters, CreateMeasurementParameterFunction(true));
            FillMembers(subParameters, measParameters, CreateMeasurementParameterFunction(false));
            // Distinct keeps the first of any parameters the comparer treats as equal. Because
            // channel parameters come first, a parameter present in both lists is kept with
            // IsAvailable set to true. AddRange appends to the existing list rather than replacing
            // it.
            parameters.AddRange(measParameters.Distinct(parameterComparer));
        }

        async Task FillMembersAsync()
        {
            InfoComparer<IMeasurementResultLimitInfo> limitComparer = new InfoComparer<IMeasurementResultLimitInfo>();
            var resultList = Info.ResultInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)).Union(Info.SubResultInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)), new InfoComparer<IMeasurementResultInfo>());
            var chnParameters = Info.ParameterInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList) && !a.IsObsolete);
            var subParameters = Info.SubParameterInfoList.Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList) && !a.IsObsolete);
            var measParameters = new List<MeasurementParameter>();
            InfoComparer<MeasurementParameter> parameterComparer = new InfoComparer<MeasurementParameter>();
            var limitList = Info.ResultLimitWithComparerInfoList.Select(a => a.LimitInfo).Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)).Union(Info.SubResultLimitWithComparerInfoList.Select(a => a.LimitInfo).Where(a => RegionExtensions.IsInRegion(Region, a.SimpleRegionInfoList)), limitComparer).ToList().Where(a => !a.IsObsolete).GroupBy(a => a.Id).Select(a => a.FirstOrDefault()).ToList();

            Func<IParameterInfo, Task<MeasurementParameter>> CreateMeasurementParameterFunction(bool available)
            {
                bool isAvailable = available;
                return async info =>
                {
                    // Each parameter is awaited before it is marked and attached, so it is fully
                    // created before it can report changes.
                    MeasurementParameter parameter = await MeasurementParameter.CreateAsync(info, Region, this);
                    parameter.IsAvailable = isAvailable;
                    parameter.Attach(this);
                    return parameter;
                };
            }

            Func<IMeasurementResultInfo, Task<MeasurementResult>> createMeasurementResultFunction = async a => {
                MeasurementResult result = await MeasurementResult.CreateAsync(a, Region, this);
                result.Attach(this);
                return result;
            };

            Func <IMeasurementResultLimitInfo, Task<MeasurementResultLimit>> createMeasurementResultLimitFunction = async a => {
                MeasurementResultLimit result = await MeasurementResultLimit.CreateAsync(a, Region, this);
                result.Attach(this);
                return result;
            };

            await FillMembersAsync(limitList, limits, createMeasurementResultLimitFunction);
            await FillMembersAsync(resultList, results, createMeasurementResultFunction);
            await FillMembersAsync(chnParameters, measParameters, CreateMeasurementParameterFunction(true));
            await FillMembersAsync(subParameters, measParameters, CreateMeasurementParameterFunction(false));
            // Same de-duplication as the synchronous path: a parameter from the channel list takes
            // precedence over an equal one from the sub list.
            parameters.AddRange(measParameters.Distinct(parameterComparer));
        }

        void SetChildParametersVisibility()
        {
            // Only parameters whose value is a PredefinedValue are passed on. The helper receives
            // the whole parameter list, so it can change the visibility of other parameters
            // depending on that value.
            foreach (PredefinedValue value in parameters.Select(a => a.Value).OfType<PredefinedValue>())
            {
                ParameterHelper.HandlePossibleChildParameterVisibility(value, null, parameters);
            }
        }

        void IValueObserver.NotifyValueChanged(object source, ValueEventArgs e)
        {
            // The handler is wrapped in memberValueChangedCommand rather than called directly, so
            // every member change goes through that command.
            memberValueChangedCommand.Execute(() => OnParameterValueChanged(source, e));
        }

        async Task IValueObserver.NotifyValueChangedAsync(object source, ValueEventArgs e)
        {
            // Task.Run moves the synchronous handler onto the thread pool, and the command awaits
            // that task.
            await memberValueChangedCommand.ExecuteAsync(() => Task.Run(() => OnParameterValueChanged(source, e)));
        }

        internal override bool IsModifiable => true;

        /// <summary>
        /// Stores the given list reference as the new parameter collection, then raises change
        /// notifications for both the field name and the property name. Limits, results and graphs
        /// follow the same pattern.
        /// </summary>
        internal void SetParameters(List<MeasurementParameter> a)
        {
            parameters = a;
            OnPropertyChanged(nameof(parameters));
            OnPropertyChanged(nameof(Parameters));
        }

        internal void SetLimits(List<MeasurementResultLimit> a)
        {
            limits = a;
            OnPropertyChanged(nameof(limits));
            OnPropertyChanged(nameof(Limits));
        }

        internal void SetResults(List<MeasurementResult> a)
        {
            results = a;
            OnPropertyChanged(nameof(results));
            OnPropertyChanged(nameof(Results));
        }

        internal void SetGraphs(List<MeasurementGraph> a)
        {
            graphs = a;
            OnPropertyChanged(nameof(graphs));
            OnPropertyChanged(nameof(Graphs));
        }
    }
}
