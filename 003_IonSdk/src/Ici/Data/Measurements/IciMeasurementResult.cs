/*
 * Measurement result holding an id mapped from BaseId, a string value and a status that starts as
 * Undefined. The constructors chain toward the three-argument one. Copy uses the copy constructor,
 * which also builds a new BoolDefines from the source's.
 */
using Ion.Sdk.Ici.Data.VintageGenObjects;
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Measurements
{
    internal class IciMeasurementResult : IciStructurePropertyExtender<IciMeasurementResult>
    {
        [Map(Source = "BaseId")]
        public int ResultId { get; set; }

        public string Value { get; set; }

        public GeneralStatus Status { get; set; } = GeneralStatus.Undefined;

        public override IciMeasurementResult Copy()
        {
            return new IciMeasurementResult(this);
        }

        public IciMeasurementResult()
        {
        }

        /// <summary>
        /// Passing Undefined explicitly gives this overload the same status as the property
        /// initializer.
        /// </summary>
        public IciMeasurementResult(int resultId, string value)
            : this(resultId, value, GeneralStatus.Undefined)
        {
        }

        public IciMeasurementResult(int resultId, string value, GeneralStatus status)
        {
            ResultId = resultId;
            Value = value;
            Status = status;
        }

        internal IciMeasurementResult(IciMeasurementResult other)
            : this(other.ResultId, other.Value, other.Status)
        {
            BoolDefines = new VintageBoolDefines(other.BoolDefines);
        }
    }
}
