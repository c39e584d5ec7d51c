using Ion.Sdk.Ddr;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents an unknown measurement parameter.
    /// </summary>
    [DebuggerDisplay("Unknown measurement parameter {BaseId}")]
    public sealed class UnknownMeasurementParameter : MeasurementParameter
    {
        /// <summary>
        /// Used only when no parameter description exists; the base receives a default info and
        /// BaseId is the only record of the id.
        /// </summary>
        private UnknownMeasurementParameter(int parameterId, Region region, Measurement measurement = default)
            : base(default, region, measurement)
        {
            BaseId = parameterId;
        }

        private UnknownMeasurementParameter(IParameterInfo parameterInfo, Region region, Measurement measurement = default)
            : base(parameterInfo, region, measurement)
        {
            BaseId = parameterInfo.Id;
        }

        internal static UnknownMeasurementParameter Create(int parameterId, Region region, Measurement measurement = default)
        {
            var parameterInfo = ResolveInfo(parameterId);
            // When no description is found, the parameter is built from the bare id, so BaseId
            // stays set even though Info is left at its default.
            var result = parameterInfo is not null ? new UnknownMeasurementParameter(parameterInfo, region, measurement) : new UnknownMeasurementParameter(parameterId, region, measurement);
            // Initialization runs only after the constructor has chosen the info source, so it
            // sees the final Info and BaseId.
            result.Initialize();
            return result;
        }

        internal static async Task<UnknownMeasurementParameter> CreateAsync(int parameterId, Region region, Measurement measurement = default)
        {
            var parameterInfo = await ResolveInfoAsync(parameterId).ConfigureAwait(false);
            var result = parameterInfo is not null ? new UnknownMeasurementParameter(parameterInfo, region, measurement) : new UnknownMeasurementParameter(parameterId, region, measurement);
            await result.InitializeAsync().ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Пересоздает свойства в соответствии со структурой и содержимым источника.
        /// </summary>
        /// <returns>Новый экземпляр объекта.</returns>
        public override object Clone()
        {
            // The copy goes through this class's factory with this instance's BaseId, Region and
            // Measurement, so the id is kept even when Info is left at its default.
            var result = Create(BaseId, Region, Measurement);
            // The value is set before nested parameters are copied into the result.
            result.Value = Value;
            CloneContainedParametersInto(result);
            return result;
        }

        /// <summary>
        /// Пересоздает свойства в соответствии со структурой и содержимым источника.
        /// </summary>
        /// <returns>Новый экземпляр объекта.</returns>
        public override async Task<object> CloneAsync()
        {
            var result = await CreateAsync(BaseId, Region, Measurement).ConfigureAwait(false);
            // Same order as Clone: value first, then nested parameters.
            await result.SetValueAsync(Value).ConfigureAwait(false);
            await CloneContainedParametersIntoAsync(result).ConfigureAwait(false);
            return result;
        }
    }
}
