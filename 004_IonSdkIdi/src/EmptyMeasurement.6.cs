/*
 * Copies one measurement into a new one, and binds a measurement's parameters, results and limits
 * to its Region. CreateAsync builds a target with the same base id and region. When the source has
 * a configurator, it clones the configured members, then copies the info collections while change
 * notifications are turned off. ConfigureFenmeniaMeasurementAsync gathers the main and sub info
 * lists and keeps the entries that fall in Region. It drops duplicates, then rebuilds limits,
 * results and parameters through FillMembersAsync, using factories that create the changeable
 * member types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ubasic;
using Serilog;

namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement : Measurement, ScriptedObject.IIndexProvider, IStatusObject, IRegionErrorInfo, IValueObserver
    {
        /// <summary>
        /// Builds the copy in two stages: the cloned member lists are set first, then the info
        /// collections are filled. Comment is always copied, but the configurator and clones are
        /// copied only when source.HasConfigurator is true.
        /// </summary>
        public static async Task<Measurement> CreateAsync(Measurement source)
		{
			EmptyMeasurement target = await CreateAsync(source.BaseId, source.Region);
			target.Comment = source.Comment;
			if (source.HasConfigurator)
			{
				target.configurator = source.Configurator;

				// All clones run at once through Task.WhenAll, which keeps the source order.
				// OfType drops any clone that is null or not of the expected type, so the copied
				// list can be shorter than the source list.
				target.parameters = new List<MeasurementParameter>((await Task.WhenAll(source.parameters.Select(a => a.CloneAsync()))).OfType<MeasurementParameter>());
				target.limits = new List<MeasurementResultLimit>((await Task.WhenAll(source.limits.Select(a => a.CloneAsync()))).OfType<MeasurementResultLimit>());
				target.graphs = new List<MeasurementGraph>(await Task.WhenAll(source.graphs.Select(a => a.CloneAsync())));
			}

			// The current Enabled state is saved, so the finally block restores it even if a fill
			// throws. Filling the collections then raises no member-changed work on a half-built
			// target.
			bool flag = target.memberValueChangedCommand.Enabled;
			target.memberValueChangedCommand.Enabled = false;

			try
			{
				// Parameters, limits and results are filled in this order from the source's public
				// collections into the target's.
				EmptyMeasurement.FillCollection<IParameterInfo>(source.Parameters, target.Parameters);
				EmptyMeasurement.FillCollection<IMeasurementResultLimitInfo>(source.Limits, target.Limits);
				EmptyMeasurement.FillCollection<IMeasurementResultInfo>(source.Results, target.Results);
			}
			finally
			{
				target.memberValueChangedCommand.Enabled = flag;
			}

			return target;
		}

        /// <summary>
        /// performs binding of parameters, results and limits to current region
        /// </summary>
        public async Task ConfigureFenmeniaMeasurementAsync()
        {
            // Scripted objects from an earlier configuration are cleared, so repeated calls do not
            // pile up stale entries.
            this.formulaRunner.ScriptedObjects.Clear();

            InfoComparer<MeasurementParameter> infoComparer1 = new InfoComparer<MeasurementParameter>();
            IEnumerable<IMeasurementResultInfo> measurementResultInfos = await Info.GetResultInfoListAsync();
            IEnumerable<IMeasurementResultInfo> inRegionMeasurementResultInfos = measurementResultInfos.Where(delegate (IMeasurementResultInfo a) {
                return a.IsInRegion(Region);
            });
            IEnumerable<IMeasurementResultInfo> subResultInfo = await Info.GetSubResultInfoListAsync();
            IEnumerable<IMeasurementResultInfo> inRegionSubResultInfo = subResultInfo.Where(delegate (IMeasurementResultInfo a) {
                return a.IsInRegion(Region);
            });
            // Union keeps the main results first; a sub result that InfoComparer finds equal to a
            // main one is dropped.
            IEnumerable<IMeasurementResultInfo> inRegionResultInfo =
                inRegionMeasurementResultInfos.Union(inRegionSubResultInfo, new InfoComparer<IMeasurementResultInfo>());

            InfoComparer<IMeasurementResultLimitInfo> limitInfoComparer = new InfoComparer<IMeasurementResultLimitInfo>();
            IEnumerable<IParameterInfo> parameterInfos = await Info.GetParameterInfoListAsync();
            IEnumerable<IParameterInfo> inRegionParameterInfo = parameterInfos.Where(delegate (IParameterInfo a) {
                return a.IsInRegion(Region);
            });
            IEnumerable<IParameterInfo> parameterInfo = await Info.GetSubParameterInfoListAsync();
            IEnumerable<IParameterInfo> inRegionSubParameterInfo = parameterInfo.Where(delegate (IParameterInfo a) {
                return a.IsInRegion(Region);
            });

            List<IMeasurementResultLimitInfo> scriptLimitResultInfo = new List<IMeasurementResultLimitInfo>();

            // Main limits are kept only when Region contains their simple region list; each limit
            // info is awaited in turn.
            foreach (IMeasurementResultLimitWithComparerInfo resultLimitWithComparerInfo in Info.ResultLimitWithComparerInfoList)
            {
                IMeasurementResultLimitInfo resultLimitInfo = await resultLimitWithComparerInfo.GetLimitInfoAsync();
                if (Region.IsInRegion(resultLimitInfo.SimpleRegionInfoList))
                    scriptLimitResultInfo.Add(resultLimitInfo);
            }

            foreach (IMeasurementResultLimitWithComparerInfo
                subResultLimitWithComparerInfo in Info.SubResultLimitWithComparerInfoList)
            {
                IMeasurementResultLimitInfo subResultLimit = await subResultLimitWithComparerInfo.GetLimitInfoAsync();
                // A sub limit is added only if no limit already collected compares equal, so a
                // main limit always wins over a matching sub limit. Each check scans the whole
                // list.
                if (Region.IsInRegion(subResultLimit.SimpleRegionInfoList) && !(scriptLimitResultInfo.Any(delegate (IMeasurementResultLimitInfo r) {
                                return limitInfoComparer.Equals(subResultLimit, r);
                            })))
                    scriptLimitResultInfo.Add(subResultLimit);
            }

            // Obsolete limits are removed, then limits are grouped by Id and the first of each
            // group is kept. For example, a main limit with Id 5 and a sub limit with Id 5 that
            // the comparer did not match leave only the main one.
            IEnumerable<IMeasurementResultLimitInfo> scriptLimitResultInfos = scriptLimitResultInfo.Where(delegate (IMeasurementResultLimitInfo a) {
                return !a.IsObsolete;
            })
            .GroupBy(delegate (IMeasurementResultLimitInfo a) {
                return new i<int>(a.Id);
            })
            .Select(delegate (IGrouping<i<int>, IMeasurementResultLimitInfo> a) {
                return a.FirstOrDefault<IMeasurementResultLimitInfo>();
            }).ToList<IMeasurementResultLimitInfo>();

            await FillMembersAsync<IMeasurementResultLimitInfo, MeasurementResultLimit>(scriptLimitResultInfos, base.limits, async delegate (IMeasurementResultLimitInfo a) {
                MeasurementResultLimit measurementResultLimit = await ChangeableMeasurementResultLimit.CreateAsync(a);
                // Each new limit forwards its observer's property changes to
                // ScriptLimitPropertyChanged through a WeakEventHandler wrapper.
                measurementResultLimit.limitObserver.PropertyChanged += new WeakEventHandler<RelayCommand, PropertyChangedEventHandler>(ScriptLimitPropertyChanged).Handler;
                return measurementResultLimit;
            });

            await FillMembersAsync<IMeasurementResultInfo, MeasurementResult>(
                inRegionResultInfo, results, async delegate (IMeasurementResultInfo a) {
                    return await ChangeableMeasurementResult.CreateAsync(a);
                });

            // The local factory captures whether parameters are set up as for a new measurement.
            // IsRunningAutofit is read each time a parameter is created.
            Func<IParameterInfo, Task<MeasurementParameter>> CreateParameterFactory(bool configureAsNewMeasurement)
            {
                return async delegate (IParameterInfo a) {
                    MeasurementParameter mp = await ChangeableMeasurementParameter.CreateAsync(a, configureAsNewMeasurement, IsRunningAutofit);
                    return mp;
                };
            }

            // Main and sub parameters are collected in a temporary list first, so the live
            // parameters list is replaced only after both fills finish.
            List<MeasurementParameter> customfitdelParameters = new List<MeasurementParameter>();
            await FillMembersAsync<IParameterInfo, MeasurementParameter>(inRegionParameterInfo, customfitdelParameters, CreateParameterFactory(true));

            await FillMembersAsync<IParameterInfo, MeasurementParameter>(inRegionSubParameterInfo, customfitdelParameters, CreateParameterFactory(false));
            // Main parameters are filled before sub-parameters, so Distinct keeps the main one
            // when both compare equal. The existing parameters are cleared and replaced by the
            // survivors.
            parameters.Clear();
            parameters.AddRange(customfitdelParameters.Distinct(infoComparer1));
        }
    }
}
