/*
 * Builds EmptyMeasurement instances and copies data between measurements. The factories look up
 * the measurement information by id or name, then construct and initialize the instance. The async
 * factories then run ConfigurateAsync, which configures parameter and limit fuses, runs formulas,
 * sets child parameter visibility and recalculates status, in that order. From and FromAsync
 * create a fresh measurement for a source's BaseId and Region and copy member values by BaseId
 * through CopyMemberValues. During that copy memberValueChangedCommand is disabled, and it is
 * restored afterwards.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Internal and temporary measurement instance with specified ID of the measurement information type.
    /// </summary>
    public partial class EmptyMeasurement : Measurement, ScriptedObject.IIndexProvider, IStatusObject, IRegionErrorInfo, IValueObserver
    {
        /// <summary>
        /// Special measurements may need to configure members.
        /// </summary>
        public static async Task<EmptyMeasurement> CreateAsync(int measurementId, Region region)
        {
            // Passing true initializes the instance as a new measurement. Configuration runs only
            // after construction and initialization are complete.
            EmptyMeasurement instance = EmptyMeasurement.CreateWithoutRegionCheck(measurementId, region, true);
            await instance.ConfigurateAsync();
            return instance;
        }

        /// <summary>
        /// Resolves the name through the measurement information list and delegates to the Create
        /// overload that takes that information. No configuration step runs here, unlike
        /// CreateAsync.
        /// </summary>
        public static EmptyMeasurement Create(string name, Region region) => EmptyMeasurement.Create(EmptyMeasurement.DataDisplayInfos.MeasurementInfoList.Get(name), region);

        public static async Task<EmptyMeasurement> CreateAsync(string name, Region region)
        {
            EmptyMeasurement instance = EmptyMeasurement.Create(EmptyMeasurement.DataDisplayInfos.MeasurementInfoList.Get(name), region);
            await instance.ConfigurateAsync();
            return instance;
        }

        internal static EmptyMeasurement CreateWithoutRegionCheck(
            int measurementId,
            Region region,
            bool configureAsNewMeasurement)
        {
            // First throws InvalidOperationException when no measurement information has the given
            // id, so an unknown id fails here before any instance exists.
            EmptyMeasurement measurement = new EmptyMeasurement(EmptyMeasurement.DataDisplayInfos.MeasurementInfoList.First<IMeasurementInfo>((Func<IMeasurementInfo, bool>)(d => d.Id == measurementId)), region);
            measurement.Initialize(configureAsNewMeasurement);
            return measurement;
        }

        /// <summary>
        /// Special measurements may need to configure members.
        /// </summary>
        internal static async Task<EmptyMeasurement> CreateWithoutRegionCheckAsync(
            int measurementId,
            Region region,
            bool configureAsNewMeasurement)
        {
            EmptyMeasurement measurement = EmptyMeasurement.CreateWithoutRegionCheck(measurementId, region, configureAsNewMeasurement);
            await measurement.ConfigurateAsync();
            return measurement;
        }

        /// <summary>
        /// Create new EmptyMeasurement intance with filled all information, measurement region must be contained.
        /// </summary>
        public static Measurement From(Measurement source)
        {
            // The destination is built from the source's BaseId and Region only. The comment,
            // configurator lists and member values are copied afterwards.
            EmptyMeasurement measurement = Create(source.BaseId, source.Region);
            measurement.Comment = source.Comment;
            if (source.HasConfigurator)
            {
                measurement.configurator = source.Configurator;
                // Items are cloned rather than referenced, and OfType drops any clone that is null
                // or not a MeasurementParameter. The limit and graph lines below follow the same
                // pattern.
                measurement.parameters = source.parameters.Select<MeasurementParameter, object>((Func<MeasurementParameter, object>)(a => a.Clone())).OfType<MeasurementParameter>().ToList<MeasurementParameter>();
                measurement.limits = source.limits.Select<MeasurementResultLimit, object>((Func<MeasurementResultLimit, object>)(a => a.Clone())).OfType<MeasurementResultLimit>().ToList<MeasurementResultLimit>();
                measurement.graphs = source.graphs.Select<MeasurementGraph, object>((Func<MeasurementGraph, object>)(a => a.Clone())).OfType<MeasurementGraph>().ToList<MeasurementGraph>();
            }
            // The previous Enabled state is saved so the finally block restores it rather than
            // forcing the command on. The restore also happens when a copy throws.
            bool prevEnabled = measurement.memberValueChangedCommand.Enabled;
            measurement.memberValueChangedCommand.Enabled = false;
            try
            {
                // Parameters, limits and results are copied in this order while the command is
                // disabled, so the value assignments do not trigger it.
                EmptyMeasurement.CopyMemberValues<IParameterInfo>(source.Parameters, measurement.Parameters);
                EmptyMeasurement.CopyMemberValues<IMeasurementResultLimitInfo>(source.Limits, measurement.Limits);
                EmptyMeasurement.CopyMemberValues<IMeasurementResultInfo>(source.Results, measurement.Results);
                return measurement;
            }
            finally
            {
                measurement.memberValueChangedCommand.Enabled = prevEnabled;
            }
        }

        public static async Task<Measurement> FromAsync(Measurement source)
        {
            EmptyMeasurement destinationEmptyMeasurement = EmptyMeasurement.Create(source.BaseId, source.Region);
            // Member values and the comment are copied off the calling thread.
            await Task.Run((Action)(() =>
            {
                // Uses the same disable-and-restore guard as From, here applied inside the
                // background task.
                bool enabled = destinationEmptyMeasurement.memberValueChangedCommand.Enabled;
                destinationEmptyMeasurement.memberValueChangedCommand.Enabled = false;
                try
                {
                    EmptyMeasurement.CopyMemberValues<IParameterInfo>(source.Parameters, destinationEmptyMeasurement.Parameters);
                    EmptyMeasurement.CopyMemberValues<IMeasurementResultLimitInfo>(source.Limits, destinationEmptyMeasurement.Limits);
                    EmptyMeasurement.CopyMemberValues<IMeasurementResultInfo>(source.Results, destinationEmptyMeasurement.Results);
                }
                finally
                {
                    destinationEmptyMeasurement.memberValueChangedCommand.Enabled = enabled;
                }

                // The comment is set after the command is re-enabled. Unlike From, this path does
                // not copy the configurator or the parameter, limit and graph lists.
                destinationEmptyMeasurement.Comment = source.Comment;
            }));

            return destinationEmptyMeasurement;
        }

        internal static void CopyMemberValues<T>(IEnumerable<MeasurementMember<T>> sourceMembers, IEnumerable<MeasurementMember<T>> destinationMembers) where T : class, IValueInfo
        {
            // Destination members are indexed by BaseId so each source member is matched by
            // lookup. Example: with source ids 1, 2, 5 and destination ids 1, 2, 3, values are
            // copied for 1 and 2, id 5 is skipped, and id 3 keeps its own value.
            Dictionary<int, MeasurementMember<T>> dictionary = destinationMembers.CreateIndex<int, MeasurementMember<T>>((Func<MeasurementMember<T>, int>)(d => d.BaseId));

            foreach (MeasurementMember<T> measurementMember in sourceMembers)
            {
                if (dictionary.ContainsKey(measurementMember.BaseId))
                    dictionary[measurementMember.BaseId].Value = measurementMember.Value;
            }
        }

        /// <summary>
        /// Matches and copies values by BaseId in the same way as CopyMemberValues.
        /// </summary>
        internal static void CopyAllMemberValues<T>(IEnumerable<MeasurementMember<T>> sourceMembers, IEnumerable<MeasurementMember<T>> destinationMembers) where T : class, IValueInfo
        {
            Dictionary<int, MeasurementMember<T>> dictionary = destinationMembers.CreateIndex<int, MeasurementMember<T>>((Func<MeasurementMember<T>, int>)(d => d.BaseId));
            foreach (MeasurementMember<T> measurementMember in sourceMembers)
            {
                if (dictionary.ContainsKey(measurementMember.BaseId))
                    dictionary[measurementMember.BaseId].Value = measurementMember.Value;
            }
        }

        /// <summary>
        /// Configures the members of a new measurement: fuses, formulas, child parameter visibility and status.
        /// </summary>
        private Task ConfigurateAsync() => RefreshWithChildVisibilityAsync();

        /// <summary>
        /// Runs the same sequence as RefreshWithChildVisibilityAsync but does not set child
        /// parameter visibility.
        /// </summary>
        private async Task RefreshAsync()
        {
            await this.parameterFuseConfigurator.ConfigureAsync();
            await this.limitFuseConfigurator.ConfigureAsync();
            await this.formulaRunner.RunAsync();
            await this.ReCalculateStatusAsync();
        }

        /// <summary>
        /// Each step is awaited before the next starts. Formulas therefore run after both fuse
        /// configurations, and status is recalculated last, after child visibility is set.
        /// </summary>
        private async Task RefreshWithChildVisibilityAsync()
        {
            await this.parameterFuseConfigurator.ConfigureAsync();
            await this.limitFuseConfigurator.ConfigureAsync();
            await this.formulaRunner.RunAsync();
            this.SetChildParametersVisibility();
            await this.ReCalculateStatusAsync();
        }
    }
}
