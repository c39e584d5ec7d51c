/*
 * Configures a measurement that has no instrument and derives its overall status from its results.
 * ConfigureAsync builds fuse configurators from the parameters and limits whose fusing entity has
 * fuses, fills the members and resets to defaults. Then, for a new measurement, it enables the
 * member-change command and updates the status through it; otherwise it runs the formulas.
 * ResetToDefaultAsync disables that command during the reset and restores its earlier state
 * afterwards. SetStatusAsync is the single place that writes the status and raises its change
 * notification.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Logging;
using Ion.Sdk.Shared;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Defines a measurement with no instrument.
    /// </summary>
    public partial class EmptyMeasurement : Measurement, ScriptedObject.IIndexProvider, IStatusObject, IRegionErrorInfo, IValueObserver
    {
        #region Private and Protected Methods

        async Task ConfigureAsync(bool configureAsNewMeasurement)
        {
            parameterFuseConfigurator = new FuseConfigurator<IParameterInfo>(parameters, await parameters.WhereAsync(p => Task.FromResult(p.FusingEntity?.HasFuses == true)));

            limitFuseConfigurator = new FuseConfigurator<IMeasurementResultLimitInfo>(parameters, await limits.WhereAsync(l => Task.FromResult(l.FusingEntity?.HasFuses == true)));

            await FillMembersAsync();

            await ResetToDefaultAsync();

            // The command is enabled only after the reset, so the reset itself runs with it in its
            // earlier state.
            if (configureAsNewMeasurement)
            {
                memberValueChangedCommand.Enabled = true;

                await memberValueChangedCommand.ExecuteAsync(async () =>
                {
                    await UpdateStatusAsync();
                });
            }
            else
            {
                await formulaRunner.RunAsync();
            }
        }

        /// <summary>
        /// Called when a member value changes, through memberValueChangedCommand; a parameter
        /// source has its fusing entity's suppressor clients unregistered, and any other source is
        /// ignored.
        /// </summary>
        async Task memberValuesChanged(object source, ValueChangedEventArgs e)
        {
            await memberValueChangedCommand.ExecuteAsync(() =>
            {
                source.As<IParameterInfo>()?.FusingEntity?.UnregisterSuppressorClients();

                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Ranks available results as Failed over Warning over Passed, comparing against the
        /// current field. For example, starting from WaitingForData with results Passed, Failed,
        /// Warning, the status becomes Passed, then Failed, and stays Failed.
        /// </summary>
        async Task UpdateStatusAsync()
        {
            foreach (var result in results.Where(r => r.IsAvailable))
            {
                if (result.Status == GeneralStatus.Failed)
                {
                    await SetStatusAsync(GeneralStatus.Failed);
                }
                else if (result.Status == GeneralStatus.Warning && status != GeneralStatus.Failed)
                {
                    await SetStatusAsync(GeneralStatus.Warning);
                }
                else if (result.Status == GeneralStatus.Passed && status != GeneralStatus.Failed && status != GeneralStatus.Warning)
                {
                    await SetStatusAsync(GeneralStatus.Passed);
                }
            }

            // All counts unavailable results too, and is true for an empty result list.
            if (results.All(r => r.Status == GeneralStatus.WaitingForData) && status != GeneralStatus.WaitingForData)
            {
                await SetStatusAsync(GeneralStatus.WaitingForData);
            }
        }

        /// <summary>
        /// Resets the measurement to its default state.
        /// </summary>
        public async Task ResetToDefaultAsync()
        {
#pragma warning disable CS0618
            // Saves the command state so the finally block can restore it even if a reset throws.
            bool enabled = memberValueChangedCommand.Enabled;

            memberValueChangedCommand.Enabled = false;

            try
            {
                foreach (var r in results)
                {
                    await r.ResetToDefaultValueAsync();

                    r.Status = GeneralStatus.WaitingForData;
                }

                await SetStatusAsync(GeneralStatus.WaitingForData);

                instruments.Clear();
            }
            finally
            {
                memberValueChangedCommand.Enabled = enabled;
            }
#pragma warning restore CS0618
        }

        async Task SetStatusAsync(GeneralStatus value)
        {
            // Parameter 1, when it exists, gets a timestamp for every status except
            // WaitingForData, formatted as year, month, day, then hours:minutes:seconds.hundredths
            // with escaped colons.
            if (value != GeneralStatus.WaitingForData)
            {
                var p = Parameters.Get(1);

                if (p != null)
                {
                    await p.SetValueAsync(new CustomValue(DateTime.Now.ToString(@"yyyy MM dd HH\:mm\:ss.ff")));
                }
            }

            status = value;

            OnPropertyChanged(nameof(Status));
        }

        #endregion
    }
}
