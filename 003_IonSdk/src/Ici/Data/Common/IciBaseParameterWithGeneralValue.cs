/*
 * String-valued parameter whose Copy returns an instance with the same id and value. The copy also
 * gets its own new BoolDefines object, built from the source's.
 */
using Ion.Sdk.Ici.Data.VintageGenObjects;

namespace Ion.Sdk.Ici.Data.Common
{
// ReSharper disable once InconsistentNaming
    internal class IciBaseParameterWithGeneralValue : IciBaseParameter
    {
        public string Value { get; set; }

        public override IciBaseParameter Copy()
        {
            return new IciBaseParameterWithGeneralValue(this);
        }

        /// <summary>
        /// Null and empty strings both count as having no value, so an instance made with the
        /// parameterless constructor reports false.
        /// </summary>
        internal override bool HasValue { get { return !string.IsNullOrEmpty(Value); } }

        public IciBaseParameterWithGeneralValue(int parameterId, string value)
            : base(parameterId)
        {
            Value = value;
        }

        public IciBaseParameterWithGeneralValue()
            : this(0, null)
        {

        }
        internal IciBaseParameterWithGeneralValue(IciBaseParameterWithGeneralValue other)
            : this(other.ParameterId, other.Value)
        {
            BoolDefines = new VintageBoolDefines(other.BoolDefines);
        }
    }
}
