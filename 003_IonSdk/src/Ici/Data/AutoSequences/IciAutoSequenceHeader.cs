/*
 * The opening part of an auto-sequence: a name, a description, an image string, an optional
 * configurator and a list of commands. The copying constructor copies the strings, copies the
 * configurator when one is present, and adds a copy of each command in order.
 */
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Data.Configurator;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceHeader : IciDataObject<IciAutoSequenceHeader> {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Configurator may be null. The copy uses ?. so null stays null instead of throwing.
        /// </summary>
        public IciConfigurator Configurator { get; set; }

        private List<IciAutoSequenceCommand> commands;
        public List<IciAutoSequenceCommand> Commands => commands;

        public override IciAutoSequenceHeader Copy() { return new IciAutoSequenceHeader(this); }

        public IciAutoSequenceHeader() {
            commands = new List<IciAutoSequenceCommand>();
        }

        internal IciAutoSequenceHeader(IciAutoSequenceHeader source) : this() {
            Name = source.Name;
            Description = source.Description;
            Image = source.Image;
            Configurator = source.Configurator?.Copy();

            // AddRange runs the Select at once, calling each command's own Copy and keeping source
            // order.
            commands.AddRange(source.commands.Select(command => command.Copy()));
        }
    }
}
