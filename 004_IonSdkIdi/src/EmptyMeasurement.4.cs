/*
 * Reacts to value changes on this measurement and builds limit, result and parameter objects from
 * their DDR info for the current Region. A change raised by a parameter updates child-parameter
 * visibility and reconfigures parameter and then limit fuses; every change then reruns formulas
 * and recalculates status. The factory methods create each object through its CreateAsync with
 * Region and this measurement.
 */
using System;
using System.Threading.Tasks;

using Ion.Models;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Impl;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Idi.Helper;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// The Empty Measurement using service.
    /// </summary>
    public partial class EmptyMeasurement : Measurement, ScriptedObject.IIndexProvider, IStatusObject, IRegionErrorInfo, IValueObserver
    {
        /// <summary>
        /// Being async void, this returns to its caller at the first incomplete await, and the
        /// caller cannot await its completion.
        /// </summary>
        private async void ParameterPropertyChanged(object source, ValueChangedEventArgs e)
        {
            if (source is MeasurementParameter)
            {
                ParameterHelper.HandlePossibleChildParameterVisibility(e.NewValue, e.OldValue, this.parameters);
                // Fuse configuration runs after the visibility update, with parameter fuses
                // configured before limit fuses.
                await this.parameterFuseConfigurator.ConfigureAsync();
                await this.limitFuseConfigurator.ConfigureAsync();
            }

            // For a source that is not a MeasurementParameter, the as cast yields null, so the
            // formula runner is called with null.
            await this.formulaRunner.RunAsync(source as MeasurementParameter);

            // Status is recalculated last, after any fuse and formula updates have completed.
            await ReCalculateStatusAsync();
        }

        private async Task<MeasurementResultLimit> UpdateLimitIfInRegion(Ion.Sdk.Ddr.IMeasurementResultLimitInfo info)
        {
            MeasurementResultLimit? limit = await MeasurementResultLimit.CreateAsync(info, Region, this);
            // The new limit is attached to this measurement before it is returned.
            limit.Attach(this);
            return limit;
        }

        private async Task<MeasurementResult> UpdateResultIfInRegion(Ion.Sdk.Ddr.IMeasurementResultInfo info)
        {
            MeasurementResult? limit = await MeasurementResult.CreateAsync(info, Region, this);
            limit.Attach(this);
            return limit;
        }

        private Func<Ion.Sdk.Ddr.IParameterInfo, Task<MeasurementParameter>> GetUpdateOrCreateParameterFunction(bool isAvailable)
        {
            // The lambda captures isAvailable, so every parameter it creates gets the same
            // availability flag.
            return async info =>
            {
                MeasurementParameter? parameter = await MeasurementParameter.CreateAsync(info, Region, isAvailable, this);
                return parameter;
            };
        }
    }
}
