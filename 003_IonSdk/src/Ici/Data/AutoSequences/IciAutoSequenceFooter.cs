/*
 * The closing part of an auto-sequence: an internal name and a list of commands. A copy gets the
 * same name and its own copy of each command.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceFooter : IciDataObject<IciAutoSequenceFooter> {
        public override IciAutoSequenceFooter Copy() {
            return new IciAutoSequenceFooter(this);
        }

        /// <summary>
        /// Name is internal, so outside code sees only the commands, but copies still carry it.
        /// </summary>
        internal string Name { get; set; }

        private List<IciAutoSequenceCommand> commands;
        public List<IciAutoSequenceCommand> Commands => commands;

        public IciAutoSequenceFooter() {
            commands = new List<IciAutoSequenceCommand>();
        }

        /// <summary>
        /// Copies the name and the commands.
        /// </summary>
        internal IciAutoSequenceFooter(IciAutoSequenceFooter source) : this() {
            Name = source.Name;
            // Command.Copy is overridden per command type, so a measurement command stays a
            // measurement command in the copy.
            foreach (var command in source.commands) {
                commands.Add(command.Copy());
            }
        }
    }
}
