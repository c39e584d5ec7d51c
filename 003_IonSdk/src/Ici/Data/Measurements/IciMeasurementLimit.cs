/*
 * Measurement limit pairing an id, mapped from a BaseId source member, with a string value. Copy
 * goes through the copy constructor, which also gives the copy a new BoolDefines built from the
 * source's.
 */
using Ion.Sdk.Ici.Data.VintageGenObjects;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Measurements
{
    internal class IciMeasurementLimit : IciStructurePropertyExtender<IciMeasurementLimit>
    {
        [Map(Source = "BaseId")]
        public int LimitId { get; set; }

        public string Value { get; set; }

        public override IciMeasurementLimit Copy()
        {
            return new IciMeasurementLimit(this);
        }

        /// <summary>
        /// Leaves the id at 0 and the value null.
        /// </summary>
        public IciMeasurementLimit()
        {
        }
        public IciMeasurementLimit(int limitId, string value)
        {
            LimitId = limitId;
            Value = value;
        }

        internal IciMeasurementLimit(IciMeasurementLimit other)
            : this(other.LimitId, other.Value)
        {
            BoolDefines = new VintageBoolDefines(other.BoolDefines);
        }
    }
}
