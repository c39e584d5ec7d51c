/*
 * Holds a measurement parameter's id and string value. Copy goes through the internal copy
 * constructor, which also gives the new instance its own VintageBoolDefines built from the
 * source's.
 */
using Ion.Sdk.Ici.Data.VintageGenObjects;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Measurements
{
    internal class IciMeasurementParameter : IciStructurePropertyExtender<IciMeasurementParameter>
    {
        [Map(Source = "BaseId")]
        public int ParameterId { get; set; }

        public string Value { get; set; }

        public override IciMeasurementParameter Copy()
        {
            return new IciMeasurementParameter(this);
        }

        public IciMeasurementParameter()
        {
        }

        public IciMeasurementParameter(int parameterId, string value)
        {
            ParameterId = parameterId;
            Value = value;
        }

        internal IciMeasurementParameter(IciMeasurementParameter parameter)
            : this(parameter.ParameterId, parameter.Value)
        {
            // After the chained constructor sets id and value, this assigns a new
            // VintageBoolDefines, so the copy never holds the source's instance.
            BoolDefines = new VintageBoolDefines(parameter.BoolDefines);
        }
    }
}
