/*
 * A measurement parameter whose value cannot be set by callers. Instances come only from the
 * Create and CreateAsync factories, which construct and then initialize them. Clone and CloneAsync
 * build a fresh instance the same way, then copy the value text and contained parameters into it
 * while its isModifiable flag is briefly true.
 */
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    /// <summary>Measurement parameter that does not provide a setter for its value</summary>
    public sealed class ReadonlyMeasurementParameter : MeasurementParameter
    {
        /// <summary>
        /// Defaults to false. Only the clone methods set it, and only while they copy data into a
        /// new instance.
        /// </summary>
        private bool isModifiable;

        internal override bool IsModifiable => this.isModifiable;

        /// <summary>
        /// Private, so every instance goes through a factory that also runs initialization.
        /// </summary>
        private ReadonlyMeasurementParameter(Ddr.IParameterInfo info, Region region, Measurement measurement = null)
            : base(info, region, measurement)
        {
        }

        public override object Clone()
        {
            ReadonlyMeasurementParameter clone = Create(this.Info, this.Region, this.Measurement);

            // With a null Value, nothing is copied and the clone keeps the state its
            // initialization produced.
            if (this.Value is not null)
            {
                try
                {
                    // Raised before the value and contained parameters are written into the clone.
                    // The finally block drops it back to false even if copying throws.
                    clone.isModifiable = true;
                    clone.SetValue(this.Value.GetText());
                    this.CloneContainedParametersInto(clone);
                }
                finally
                {
                    clone.isModifiable = false;
                }
            }

            return clone;
        }

        public override async Task<object> CloneAsync()
        {
            ReadonlyMeasurementParameter clone = await CreateAsync(this.Info, this.Region, this.Measurement);

            if (this.Value is not null)
            {
                try
                {
                    clone.isModifiable = true;
                    // The value is carried over through its text form, not as an object reference.
                    var value = await this.Value.GetTextAsync();
                    await clone.SetValueAsync(value);
                    await this.CloneContainedParametersIntoAsync(clone);
                }
                finally
                {
                    clone.isModifiable = false;
                }
            }

            return clone;
        }

        /// <summary>Returns a <see cref="ReadonlyMeasurementParameter"/> icw the <see cref="MeasurementParameter"/> with <paramref name="parameterId"/>.</summary>
        /// <remarks>The <see cref="MeasurementParameter.Info"/> is found by iterating over every <see cref="ParameterInfo"/> in <see cref="DataDisplayInfos.MeasurementParameterInfoList"/>.
        /// </remarks>
        internal static ReadonlyMeasurementParameter Create(int parameterId, Region region, Measurement measurement = null) =>
            ReadonlyMeasurementParameter.Create(DataDisplayInfos.MeasurementParameterInfoList.First(d => d.Id == parameterId), region, measurement);

        /// <summary>
        /// Looks up the parameter info by id asynchronously, then defers to the info-based
        /// overload.
        /// </summary>
        internal static async Task<ReadonlyMeasurementParameter> CreateAsync(int parameterId, Region region, Measurement measurement = null)
        {
            return await ReadonlyMeasurementParameter.CreateAsync((await DataDisplayInfosAsync.GetMeasurementParameterInfoById(parameterId)), region, measurement);
        }

        internal static ReadonlyMeasurementParameter Create(IParameterInfo info, Region region, Measurement measurement = null)
        {
            // Initialization runs right after construction, so callers never receive an
            // uninitialized instance.
            ReadonlyMeasurementParameter result = new ReadonlyMeasurementParameter(info, region, measurement);
            result.Initialize();
            return result;
        }

        internal static async Task<ReadonlyMeasurementParameter> CreateAsync(IParameterInfo info, Region region, Measurement measurement = null)
        {
            ReadonlyMeasurementParameter result = new ReadonlyMeasurementParameter(info, region, measurement);
            await result.InitializeAsync();
            return result;
        }
    }
}
