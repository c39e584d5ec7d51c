/*
 * One step of an auto-sequence: an internal index, a count, and lists of commands and properties.
 * Both lists are readonly fields created by the default constructor, so each property always
 * returns the same list and callers change it in place. The copying constructor chains to that
 * constructor, then fills both lists with copies of the source entries in source order.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceStep : IciDataObject<IciAutoSequenceStep> {
        /// <summary>
        /// Index is internal, so outside code can read and set only Count.
        /// </summary>
        internal int Index { get; set; }
        public int Count { get; set; }

        private readonly List<IciAutoSequenceCommand> commands;
        public List<IciAutoSequenceCommand> Commands => commands;

        private readonly List<IciAutoSequenceProperty> properties;
        public List<IciAutoSequenceProperty> Properties => properties;

        public override IciAutoSequenceStep Copy() { return new IciAutoSequenceStep(this); }

        public IciAutoSequenceStep() {
            commands = new List<IciAutoSequenceCommand>();
            properties = new List<IciAutoSequenceProperty>();
        }

        /// <summary>
        /// Copies Index, Count, commands and properties.
        /// </summary>
        internal IciAutoSequenceStep(IciAutoSequenceStep source) : this() {
            Index = source.Index;
            Count = source.Count;

            // Each command's own Copy is called, so every command keeps its concrete type in the
            // copy.
            foreach (var command in source.commands) {
                commands.Add(command.Copy());
            }

            foreach (var property in source.properties) {
                properties.Add(property.Copy());
            }
        }
    }
}
