using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    /// <summary>
    /// Commands run at the end of a sequence.
    /// </summary>
    class IciAutoSequenceFooter : IciDataObject<IciAutoSequenceFooter> {
        public override IciAutoSequenceFooter Copy() {
            return new IciAutoSequenceFooter(this);
        }

        internal string Name { get; set; }

        private List<IciAutoSequenceCommand> commands;
        public List<IciAutoSequenceCommand> Commands => commands;

        public IciAutoSequenceFooter() {
            commands = new List<IciAutoSequenceCommand>();
        }

        /// <summary>
        /// Only commands are copied; Name is left null in the copy.
        /// </summary>
        internal IciAutoSequenceFooter(IciAutoSequenceFooter source) : this() {
            foreach (var command in source.commands) {
                commands.Add(command.Copy());
            }
        }
    }
}
