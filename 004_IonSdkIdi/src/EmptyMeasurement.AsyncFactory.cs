/*
 * Builds EmptyMeasurement instances asynchronously and wires up their members and value handling.
 * Each factory gets a measurement info (given, or looked up by id or name through
 * DataDisplayInfosAsync), constructs the measurement for a region and awaits InitializeAsync
 * before returning it. Member loading creates members one by one and registers each with the
 * formula runner as well as in its own list. Value changes from observed objects reconfigure
 * fuses, rerun formulas and recompute status, in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Serilog;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents an empty measurement.
    /// </summary>
    public partial class EmptyMeasurement : Measurement, ScriptedObject.IIndexProvider, IStatusObject, IRegionErrorInfo, IValueObserver
    {
        public static async Task<EmptyMeasurement> CreateAsync(Region region, IMeasurementInfo info)
        {
            EmptyMeasurement emptyMeasurement = null;
            
            try
            {
                // The measurement must belong to the region or its child region; otherwise it is
                // rejected before any object is built.
                if (RegionHelper.IsInRegion(region.RegionId, region.ChildRegionId, info.SimpleRegionInfoList) == false)
                {
                    throw new RegionMismatchException(string.Format(IdiText.MeasurementNotInRegion, info.Id, region.RegionId, region.ChildRegionId));
                }

                emptyMeasurement = new EmptyMeasurement(info, region);
                // Passing true always initializes the measurement as a new one.
                await emptyMeasurement.InitializeAsync(true);
            }
            catch (Exception)
            {
                emptyMeasurement = null;
                throw;
            }

            return emptyMeasurement;
        }

        public static async Task<EmptyMeasurement> CreateByIdAsync(int measurementId, Region region)
        {
            var info = await DataDisplayInfosAsync.GetMeasurementInfoById(measurementId);

            return await CreateAsync(info, region);
        }

        public static async Task<EmptyMeasurement> CreateByNameAsync(string name, Region region)
        {
            var info = await DataDisplayInfosAsync.GetMeasurementInfoByName(name);

            return await CreateAsync(info, region);
        }

        /// <summary>
        /// This overload does no region check and lets the caller choose whether initialization
        /// treats the measurement as new.
        /// </summary>
        public static async Task<EmptyMeasurement> CreateByIdAsync(int measurementId, Region region, bool configureAsNewMeasurement)
        {
            var info = await DataDisplayInfosAsync.GetMeasurementInfoById(measurementId);

            var emptyMeasurement = new EmptyMeasurement(info, region);
            await emptyMeasurement.InitializeAsync(configureAsNewMeasurement);

            return emptyMeasurement;
        }

        private async Task LoadMembersAsync<TInfo, TMember>(IEnumerable<TInfo> infoList, Func<TInfo, Task<TMember>> createMemberFunction, List<TMember> memberList)
            where TMember : IScriptedObjectProvider
        {
            // With no Info, nothing is created and memberList is left unchanged.
            if (Info == null)
                return;

            foreach (var memberInfo in infoList)
            {
                // Each member is awaited before the next starts, so members are added in infoList
                // order. If one creation throws, the loop stops and members added before it stay
                // in both lists.
                var member = await createMemberFunction(memberInfo);

                memberList.Add(member);
                formulaRunner.ScriptedObjects.Add(member);
            }
        }

        private async Task<MeasurementParameter> CreateOwnedParameterAsync(Ion.Sdk.Ddr.IParameterInfo info, bool isAvailable)
        {
            var parameter = await MeasurementParameter.CreateAsync(info, Region, this);

            parameter.IsAvailable = isAvailable;
            // This measurement implements IValueObserver and is attached to each parameter it
            // owns.
            parameter.Attach(this);

            return parameter;
        }

        private void OnParameterValueChanged(object source, ValueChangedEventArgs e)
        {
            if (source is MeasurementParameter)
            {
                // The new and old values decide which child parameters are shown.
                ParameterHelper.HandlePossibleChildParameterVisibility<MeasurementParameter>(e.NewValue, e.OldValue, parameters);
                parameterFuseConfigurator.Configure();
            }
            else
            {
                limitFuseConfigurator.Configure();
            }

            // For a source that is not a MeasurementParameter, the cast gives null.
            formulaRunner.Run(source as MeasurementParameter);
            ReCalculateStatus();
        }
    }
}
