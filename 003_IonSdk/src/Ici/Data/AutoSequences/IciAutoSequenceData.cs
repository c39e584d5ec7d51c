/*
 * Holds the auto-sequences of one group. The copying constructor fills a fresh list with a copy of
 * each source sequence, in order.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceData : IciDataObject<IciAutoSequenceData> {
        private List<IciAutoSequence> autoSequences;
        public List<IciAutoSequence> AutoSequences => autoSequences;

        public override IciAutoSequenceData Copy() { return new IciAutoSequenceData(this); }

        public IciAutoSequenceData() {
            autoSequences = new List<IciAutoSequence>();
        }

        internal IciAutoSequenceData(IciAutoSequenceData source) : this() {
            // IciAutoSequence.Copy is declared to return IciTest, so the result is cast back with
            // as.
            source.autoSequences.ForEach(autoSequence => { autoSequences.Add(autoSequence.Copy() as IciAutoSequence); });
        }
    }
}
