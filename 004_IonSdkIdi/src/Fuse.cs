/*
 * Writes a designer fuse's settings into a measurement: the constructor copies limit, rated
 * current and disconnection time from an IFuseInfo, and ApplyTo or ApplyToAsync pushes them into
 * the measurement's parameters and limits. Both methods follow the same order: reject an obsolete
 * fuse, look up the fuse type parameter and stop if it is absent, select the matching fuse type,
 * set rating and disconnection time, then set the limit tied to the fuse type parameter.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using JetBrains.Annotations;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents a regular fuse from designer.
    /// </summary>
    public sealed class Fuse : FuseBase
    {
        /// <summary>
        /// Copies the designer values into the base properties that ApplyTo and ApplyToAsync later
        /// format into parameter text.
        /// </summary>
        internal Fuse([NotNull] IFuseInfo fuseInfo)
        {
            Info = fuseInfo;

            LimitValue = fuseInfo.Value;
            RatedCurrent = fuseInfo.RatedCurrent;
            DisconnectionTime = fuseInfo.DisconnectionTime;
        }

        /// <summary>
        /// Kept for the obsolete check, the Id in error messages and the fuse type used for
        /// matching and unit choice.
        /// </summary>
        internal readonly IFuseInfo Info;

        /// <inheritdoc />
        internal override void ApplyTo(EmptyMeasurement measurement)
        {
            // Throwing here, before any write, leaves the measurement unchanged for an obsolete
            // fuse.
            if(Info.IsObsolete)
            {
                throw new InvalidOperationException(string.Format("Fuse {0} in measurement is obsolete and its parameters cannot be changed.", Info.Id));
            }

            // Set fuse type, parameter 108.
            var fuseTypeParameter = measurement.Parameters.Get(108);
            if(fuseTypeParameter == null)
            {
                // Without the fuse type parameter nothing is written, and the limit is skipped
                // too, because the limit lookup matches against this parameter's BaseId.
                return;
            }

            // Picks the first non-obsolete predefined value whose ChildId equals the fuse type Id;
            // if none matches, FirstOrDefault yields null and that null is assigned.
            var fuseType = fuseTypeParameter.PredefinedValues.OfType<PredefinedValue>()
                .FirstOrDefault(v => v.Info.ChildId == Info.FuseType.Id && !v.Info.IsObsolete);
            fuseTypeParameter.Value = fuseType;

            // Set fuse rating, parameter 28.
            var fuseRatingParameter = measurement.Parameters.FirstOrDefault(p => p.BaseId == 28 && !p.Info.IsObsolete);
            if(fuseRatingParameter != null)
            {
                // For example, a RatedCurrent of 16 becomes the text "16 A".
                fuseRatingParameter.Value = new PredefinedValueOverride(RatedCurrent + " A");
            }

            // Set fuse current, parameter 29.

            var fuseCurrentParameter = measurement.Parameters.FirstOrDefault(p => p.BaseId == 29 && !p.Info.IsObsolete);
            if(fuseCurrentParameter != null)
            {
                fuseCurrentParameter.Value = new PredefinedValueOverride(DisconnectionTime + " A²s");
            }

            // Set fuse limit

            var fuseLimit = measurement.Limits.Where(l => !l.Info.IsObsolete && l.FuseConfigs.Any(fc => fc.Type == FuseConfigType.Multiplicator && fc.ValueType == FuseConfigValueType.Id && fc.Values.FirstOrDefault() == fuseTypeParameter.BaseId)).FirstOrDefault();

            // The limit used is the first non-obsolete one with a multiplicator config of Id type
            // whose first value equals the fuse type parameter's BaseId.
            if(fuseLimit != null)
            {
                // Current-type fuses get amperes; any other value type gets volts.
                string unit = Info.FuseType.ValueType == FuseValueType.Current ? " A" : " V";

                // With LimitValue "10" and a current-type fuse, the text is "10 > " followed by "
                // A".
                fuseLimit.Value = new PredefinedValueOverride(LimitValue + " > " + unit);
            }
        }

        /// <inheritdoc />
        internal override async Task ApplyToAsync(EmptyMeasurement measurement)
        {
            // Unlike ApplyTo, each write is awaited in turn, so the steps still run in the same
            // order.
            if(Info.IsObsolete)
            {
                throw new InvalidOperationException(string.Format("Fuse {0} in measurement is obsolete and cannot be changed.", Info.Id));
            }

            // Set fuse type, parameter 108.

            var fuseTypeParameter = measurement.Parameters.Get(108);

            if(fuseTypeParameter == null)
            {
                return;
            }

            var fuseType = fuseTypeParameter.PredefinedValues.OfType<PredefinedValue>().FirstOrDefault(v => v.Info.ChildId == Info.FuseType.Id && !v.Info.IsObsolete);

            await fuseTypeParameter.SetValueAsync(fuseType);

            // Set fuse rating, parameter 28.
            var fuseRatingParameter = measurement.Parameters.FirstOrDefault(p => p.BaseId == 28 && !p.Info.IsObsolete);

            if(fuseRatingParameter != null)
            {
                await fuseRatingParameter.SetValueAsync(new PredefinedValueOverride(RatedCurrent + " A"));
            }

            // Set fuse current, parameter 29.

            var fuseCurrentParameter = measurement.Parameters.FirstOrDefault(p => p.BaseId == 29 && !p.Info.IsObsolete);

            if(fuseCurrentParameter != null)
            {
                await fuseCurrentParameter.SetValueAsync(new PredefinedValueOverride(DisconnectionTime + " A²s"));
            }

            // Set fuse limit.

            var fuseLimit = measurement.Limits.Where
                (l => !l.Info.IsObsolete && l.FuseConfigs.Any
                    (fc => fc.Type == FuseConfigType.Multiplicator && fc.ValueType == FuseConfigValueType.Id && fc.Values.FirstOrDefault() == fuseTypeParameter.BaseId))
                        .FirstOrDefault();

            if(fuseLimit != null)
            {
                string unit = Info.FuseType.ValueType == FuseValueType.Current ? " A" : " V";

                await fuseLimit.SetValueAsync(new PredefinedValueOverride(LimitValue + " > " + unit));
            }
        }
    }
}
