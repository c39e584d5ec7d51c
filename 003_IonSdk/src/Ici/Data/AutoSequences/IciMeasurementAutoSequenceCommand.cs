/*
 * A command that carries a list of tests. AllMeasurements in IciAutoSequence looks only at these
 * commands when it collects measurements.
 */
using System.Collections.Generic;
using Ion.Sdk.Ici.Data.Tests;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciMeasurementAutoSequenceCommand : IciAutoSequenceCommand {
        private readonly List<IciTest> tests = new List<IciTest>();

        public List<IciTest> Tests => tests;

        public override IciAutoSequenceCommand Copy() {
            return new IciMeasurementAutoSequenceCommand(this);
        }

        public IciMeasurementAutoSequenceCommand() { }

        /// <summary>
        /// base(source) copies Index. Each test is then copied through its own Copy, in order.
        /// </summary>
        internal IciMeasurementAutoSequenceCommand(IciMeasurementAutoSequenceCommand source) : base(source) {
            source.tests.ForEach(test => { tests.Add(test.Copy()); });
        }
    }
}
