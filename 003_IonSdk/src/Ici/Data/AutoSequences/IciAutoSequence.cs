/*
 * Holds one auto-sequence as a test: its identifiers, a status, a comment, a header and a footer,
 * ordered steps, and properties. The header, the footer and each step carry their own command
 * lists. AllMeasurements walks those lists to collect the measurements inside measurement
 * commands. Copy goes through the copying constructor. That constructor chains to the default one,
 * so every part and list exists before it is filled with copies of the source's parts.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Framework.Mapper;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequence : IciTest {
        public override string Guid { get; set; }
        public override string BaseGuid { get; set; }
        public override string InstrumentGuid { get; set; }
        /// <summary>
        /// The mapper fills UserGuid from a source member named User instead of one matching the
        /// property name.
        /// </summary>
        [Map(Source = "User")]
        public override string UserGuid { get; set; }
        /// <summary>
        /// A new sequence starts as AlwaysPrimary until Status is set or copied.
        /// </summary>
        public override GeneralStatus Status { get; set; } = GeneralStatus.AlwaysPrimary;

        public string Comment { get; set; }
        public string Date { get; set; }

        private IciAutoSequenceHeader header;
        public IciAutoSequenceHeader Header { get => header; internal set => header = value; }

        private IciAutoSequenceFooter footer;
        public IciAutoSequenceFooter Footer { get => footer; internal set => footer = value; }

        private List<IciAutoSequenceStep> steps;
        /// <summary>
        /// Steps has no setter, so callers edit the list made by the constructor in place.
        /// </summary>
        public List<IciAutoSequenceStep> Steps => steps;

        private List<IciAutoSequenceProperty> properties;
        public List<IciAutoSequenceProperty> Properties => properties;

        public IEnumerable<IciMeasurement> AllMeasurements {
            get {
                var list = new List<IciMeasurement>();

                // The order is header first, then each step in list order, then footer. Only
                // IciSingleTest entries add a measurement; other test kinds are skipped. A new
                // list is built on every get, so changing it does not change the sequence.
                list.AddRange(Header.Commands.OfType<IciMeasurementAutoSequenceCommand>().SelectMany(command => command.Tests.OfType<IciSingleTest>().Select(test => test.Measurement)));
                list.AddRange(Steps.SelectMany(step => step.Commands.OfType<IciMeasurementAutoSequenceCommand>()).SelectMany(command => command.Tests.OfType<IciSingleTest>().Select(test => test.Measurement)));
                list.AddRange(Footer.Commands.OfType<IciMeasurementAutoSequenceCommand>().SelectMany(command => command.Tests.OfType<IciSingleTest>().Select(test => test.Measurement)));

                return list;
            }
        }

        public override IciTest Copy() { return new IciAutoSequence(this); }

        public IciAutoSequence() {
            header = new IciAutoSequenceHeader();
            footer = new IciAutoSequenceFooter();
            steps = new List<IciAutoSequenceStep>();
            properties = new List<IciAutoSequenceProperty>();
        }

        /// <summary>
        /// Deep copy of ids, status, comment, header, footer, steps and properties.
        /// </summary>
        internal IciAutoSequence(IciAutoSequence source) : this() {
            Guid = source.Guid;
            BaseGuid = source.BaseGuid;
            InstrumentGuid = source.InstrumentGuid;
            UserGuid = source.UserGuid;
            Comment = source.Comment;
            Status = source.Status;
            // These copies replace the empty header and footer made by this(), so the copy shares
            // no header or footer with the source.
            header = source.header.Copy();
            footer = source.footer.Copy();

            foreach (var step in source.steps)
                steps.Add(step.Copy());

            foreach (var property in source.properties)
                properties.Add(property.Copy());
        }
    }
}
