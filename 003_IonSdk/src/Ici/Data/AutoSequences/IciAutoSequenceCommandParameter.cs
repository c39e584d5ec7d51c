/*
 * One numbered parameter of a standard command, holding a text value and an optional on-the-fly
 * flag. Copy builds a new parameter with the same three values.
 */
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceCommandParameter : IciDataObject<IciAutoSequenceCommandParameter> {
        public int Id { get; set; }
        
        /// <summary>
        /// The Map attribute excludes Value from mapping.
        /// </summary>
        [Map(Ignore = true)]
        public string Value { get; set; }
        
        /// <summary>
        /// This flag is nullable, and the copy keeps null as null.
        /// </summary>
        public bool? OnTheFly { get; set; }

        public override IciAutoSequenceCommandParameter Copy() { return new IciAutoSequenceCommandParameter(this); }

        public IciAutoSequenceCommandParameter() { }

        internal IciAutoSequenceCommandParameter(IciAutoSequenceCommandParameter source) {
            Id = source.Id;
            Value = source.Value;
            OnTheFly = source.OnTheFly;
        }
    }
}
