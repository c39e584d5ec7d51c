/*
 * A parameter whose value is a list of id and text pairs, tagged with a kind from
 * GenericValueType. HasValue checks the text of those pairs. The copying constructor keeps the
 * parameter id and kind, takes new BoolDefines built from the source's, and rebuilds each pair.
 */
using Ion.Sdk.Ici.Data.VintageGenObjects;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Ici.Data.Common {
    class IciBaseParameterWithGenericValue : IciBaseParameter {
        public enum GenericValueType {
            AffiliationFromFile,
            KeyValuesArray,
            Matches,
            KeyValueCollection,
            NotAffiliatedText,
            ContainedParameters,
            Composite,
            Value
        }
        public GenericValueType Type { get; set; }
        /// <summary>
        /// Values is get-only and created by the id constructor, so every instance has a list that
        /// callers fill in place.
        /// </summary>
        public List<GenericValue> Values { get; }

        /// <summary>
        /// HasValue is true only if at least one entry has non-empty text. For example, entries
        /// with "" and null give false, and an empty list gives false.
        /// </summary>
        internal override bool HasValue => Values.Count != 0 && Values.Any(value => !string.IsNullOrEmpty(value.Value));

        public override IciBaseParameter Copy() { return new IciBaseParameterWithGenericValue(this); }

        public IciBaseParameterWithGenericValue(int parameterId) : base(parameterId) {
            Values = new List<GenericValue>();
        }

        /// <summary>
        /// The parameterless constructor uses parameter id 0.
        /// </summary>
        public IciBaseParameterWithGenericValue() : this(0){}

        internal IciBaseParameterWithGenericValue(IciBaseParameterWithGenericValue source) : this(source.ParameterId) {
            Type = source.Type;
            BoolDefines = new VintageBoolDefines(source.BoolDefines);

            source.Values.ForEach(value => {
                // Each pair is rebuilt as a new GenericValue, so the copy and the source share no
                // value objects.
                Values.Add(new GenericValue { Id = value.Id, Value = value.Value });
            });
        }

        public class GenericValue {
            public string Value { get; set; }
            public int Id { get; set; }
        }
    }
}
