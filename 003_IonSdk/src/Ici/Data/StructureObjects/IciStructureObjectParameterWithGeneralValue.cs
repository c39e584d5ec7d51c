namespace Ion.Sdk.Ici.Data.StructureObjects
{
    internal class IciStructureObjectParameterWithGeneralValue : Common.IciBaseParameter
    {
        public string Value { get; set; }

        /// <summary>
        /// Returns the base type so callers holding an IciBaseParameter get a copy of
        /// the same concrete kind with its Value.
        /// </summary>
        public override Common.IciBaseParameter Copy()
        {
            return new IciStructureObjectParameterWithGeneralValue(this);
        }

        /// <summary>
        /// Null and the empty string both count as no value, so clearing Value to "" reports the
        /// parameter as unset.
        /// </summary>
        internal override bool HasValue => !string.IsNullOrEmpty(Value);

        public IciStructureObjectParameterWithGeneralValue(int parameterId, string value)
            : base(parameterId)
        {
            Value = value;
        }

        /// <summary>
        /// Parameterless constructor leaves the id at 0 and Value null, so HasValue starts false.
        /// </summary>
        public IciStructureObjectParameterWithGeneralValue()
            : this(0, null)
        {
        }

        internal IciStructureObjectParameterWithGeneralValue(IciStructureObjectParameterWithGeneralValue parameter)
            : base(parameter)
        {
            Value = parameter.Value;
        }
    }
}
