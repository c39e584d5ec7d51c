/*
 * Holds the tree view of a group as one flat list of nodes, where each node names its parent by
 * id. The copy fills a fresh list with a copy of each node.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceTreeView : IciDataObject<IciAutoSequenceTreeView> {
        private readonly List<IciAutoSequenceTreeViewNode> nodes;
        public List<IciAutoSequenceTreeViewNode> Nodes => nodes;

        public override IciAutoSequenceTreeView Copy() { return new IciAutoSequenceTreeView(this); }

        internal IciAutoSequenceTreeView() {
            nodes = new List<IciAutoSequenceTreeViewNode>();
        }

        internal IciAutoSequenceTreeView(IciAutoSequenceTreeView source) : this() {
            // The nodes keep their source order.
            foreach (var n in source.nodes) {
                nodes.Add(n.Copy());
            }
        }
    }
}
