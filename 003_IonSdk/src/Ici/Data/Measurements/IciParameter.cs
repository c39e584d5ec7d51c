/*
 * Measurement parameter pairing an id, mapped from a BaseId source member, with a string value.
 * Copy builds a new instance carrying both, plus a new BoolDefines made from the source's.
 */
using Ion.Sdk.Ici.Data.VintageGenObjects;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Measurements
{
    internal class IciParameter : IciStructurePropertyExtender<IciParameter>
    {
        [Map(Source = "BaseId")]
        public int ParameterId { get; set; }

        public string Value { get; set; }

        public override IciParameter Copy()
        {
            return new IciParameter(this);
        }

        /// <summary>
        /// Leaves the id at 0 and the value null.
        /// </summary>
        public IciParameter()
        {
        }
        public IciParameter(int parameterId, string value)
        {
            ParameterId = parameterId;
            Value = value;
        }

        internal IciParameter(IciParameter other) : this(other.ParameterId, other.Value)
        {
            BoolDefines = new VintageBoolDefines(other.BoolDefines);
        }
    }
}
