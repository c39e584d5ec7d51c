/*
 * A named-type property holding a text value. Copy makes a new property with the same type name
 * and value.
 */
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceProperty : IciDataObject<IciAutoSequenceProperty> {
        public string TypeName { get; set; }
        
        /// <summary>
        /// The Map attribute excludes Value from mapping.
        /// </summary>
        [Map(Ignore = true)]
        public string Value { get; set; }

        public override IciAutoSequenceProperty Copy() { return new IciAutoSequenceProperty(this); }

        public IciAutoSequenceProperty() { }

        internal IciAutoSequenceProperty(IciAutoSequenceProperty source) : this() {
            TypeName = source.TypeName;
            Value = source.Value;
        }
    }
}
