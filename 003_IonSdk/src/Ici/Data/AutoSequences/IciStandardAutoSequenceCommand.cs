/*
 * A command identified by an id and a type string, with an ordered list of parameters. Its copy
 * gets its own copy of each parameter.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciStandardAutoSequenceCommand : IciAutoSequenceCommand {
        public int Id { get; set; }
        public string Type { get; set; }

        private List<IciAutoSequenceCommandParameter> parameters;
        public List<IciAutoSequenceCommandParameter> Parameters => parameters;

        public override IciAutoSequenceCommand Copy() {
            return new IciStandardAutoSequenceCommand(this);
        }

        public IciStandardAutoSequenceCommand() {
            parameters = new List<IciAutoSequenceCommandParameter>();
        }

        /// <summary>
        /// Copies Index, Id, Type and each parameter.
        /// </summary>
        internal IciStandardAutoSequenceCommand(IciStandardAutoSequenceCommand source) : base(source) {
            Id = source.Id;
            Type = source.Type;

            // This constructor chains to base(source), not this(), so the list must be created
            // here. Without it the field would be null when the parameters are added.
            parameters = new List<IciAutoSequenceCommandParameter>();

            foreach (var parameter in source.parameters) {
                parameters.Add(parameter.Copy());
            }
        }
    }
}
