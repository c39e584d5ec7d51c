/*
 * Builds a tree of auto-sequence nodes from a flat source list in which each node names its parent
 * by id, and answers queries over that tree. From groups the source nodes by parent id and
 * converts the root nodes into the top-level list. PopulateChildren then fills each folder from
 * that grouping, recursing downward. Last, each shortcut is linked to the auto-sequence of the
 * value node whose Guid matches its link id. The queries walk the same top-level list, so they see
 * only nodes reachable from the roots.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public partial class AutoSequenceTreeView :
        IObjectInitializer<IciAutoSequenceTreeView>
    {
        /// <summary>
        /// Top-level nodes. It is created empty in the constructor and never replaced; From only
        /// adds to it.
        /// </summary>
        private AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList children;

        #region Helpers
        /// <summary>
        /// Depth-first and pre-order: a node is checked before its descendants. So if a folder and
        /// its child both have id "a", the folder is returned. Returns null when nothing matches.
        /// </summary>
        private AutoSequenceTreeViewNode FindNode(
            string id,
            AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList nodes)
        {
            foreach (var node in nodes)
            {
                if (node.Id == id)
                    return node;

                var folder = node as FolderAutoSequenceTreeViewNode;
                if (folder != null)
                {
                    var found = FindNode(id, folder.GetChildren());
                    if (found != null)
                        return found;
                }
            }
            return null;
        }


        /// <summary>
        /// Matches with == on the node, not by Id, so a different node with the same Id does not
        /// count.
        /// </summary>
        private bool ContainsNode(AutoSequenceTreeViewNode target, AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList nodes)
        {
            foreach (var node in nodes)
            {
                if (node == target)
                    return true;

                var folder = node as FolderAutoSequenceTreeViewNode;
                if (folder != null)
                    if (ContainsNode(target, folder.GetChildren()))
                        return true;
            }
            return false;
        }


        /// <summary>
        /// Gathers, in depth-first order, every shortcut whose AutoSequence equals the value
        /// node's, at any folder depth.
        /// </summary>
        private IEnumerable<ShortcutAutoSequenceTreeViewNode> FindShortcuts(ValueAutoSequenceTreeViewNode value, AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList nodes)
        {
            var shortcuts = new List<ShortcutAutoSequenceTreeViewNode>();
            foreach (var node in nodes)
            {
                var shortcut = node as ShortcutAutoSequenceTreeViewNode;
                if (shortcut != null)
                {
                    if (shortcut.AutoSequence != value.AutoSequence)
                        continue;
                    shortcuts.Add(shortcut);
                }

                var folder = node as FolderAutoSequenceTreeViewNode;
                if (folder != null)
                    shortcuts.AddRange(FindShortcuts(value, folder.GetChildren()));
            }

            return shortcuts;
        }

        private IEnumerable<AutoSequence> GetAllAutoSequences(
            AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList nodes)
        {
            var autoSequences = new List<AutoSequence>();
            // Unlike the other helpers, this does not recurse itself; it depends on MakeAFlatList
            // for nested nodes.
            foreach (var node in nodes.MakeAFlatList())
            {
                var valueNode = node as ValueAutoSequenceTreeViewNode;
                if (valueNode != null)
                    autoSequences.Add(valueNode.AutoSequence);
            }
            return autoSequences;
        }


        #endregion Helpers

         #region Properties

        /// <summary>
        /// Children and GetChildren expose the same list instance, so edits made through Children
        /// are seen by every query.
        /// </summary>
        public IList<AutoSequenceTreeViewNode> Children => children;

        internal AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList GetChildren() => children;

        #endregion Properties



        #region Tree queries


        public AutoSequenceTreeViewNode FindNode(string id)
        {
            return FindNode(id, children);
        }


        public bool ContainsNode(AutoSequenceTreeViewNode node)
        {
            return ContainsNode(node, children);
        }


        public IEnumerable<ShortcutAutoSequenceTreeViewNode> FindShortcuts(ValueAutoSequenceTreeViewNode value)
        {
            return FindShortcuts(value, children);
        }


        public IEnumerable<AutoSequence> GetAllAutoSequences()
        {
            return GetAllAutoSequences(children);
        }


        #endregion Tree queries


        internal AutoSequenceTreeView()
        {
            children = new AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList();
        }


        #region Ion.Sdk.Idi.IObjectInitializer<Ion.Sdk.Ici.Data.AutoSequences.IciAutoSequenceTreeView>

        object IObjectInitializer<IciAutoSequenceTreeView>.From(IciAutoSequenceTreeView source, params object[] context)
        {
            // Maps a parent id to its source nodes in source order; PopulateChildren uses this
            // order for each folder's children.
            var nodesByParent = new Dictionary<string, List<Ion.Sdk.Ici.Data.AutoSequences.IciAutoSequenceTreeViewNode>>();
            foreach (var sourceNode in source.Nodes)
            {
                // Any non-null parent id is indexed, even "" or "-1", so a node with parent "-1"
                // lands both in nodesByParent["-1"] and among the roots.
                if (sourceNode.ParentId != null)
                {
                    if (!nodesByParent.ContainsKey(sourceNode.ParentId))
                        nodesByParent[sourceNode.ParentId] = new List<Ion.Sdk.Ici.Data.AutoSequences.IciAutoSequenceTreeViewNode>();
                    nodesByParent[sourceNode.ParentId].Add(sourceNode);
                }
                // A node whose parent id matches no reachable folder is never converted and is
                // dropped from the tree.
                if (string.IsNullOrEmpty(sourceNode.ParentId) || sourceNode.ParentId == "-1")
                    children.Add(AutoSequenceTreeViewNode.From(sourceNode, context));
            }

            // This must run after the loop, so that the grouping is complete. It must also run
            // before shortcut linking, which reads the fully built tree.
            PopulateChildren(children, nodesByParent, context);

            var allNodes = children.MakeAFlatList().ToList();
            var autoSequencesByGuid = allNodes.OfType<ValueAutoSequenceTreeViewNode>().Select(node => node.AutoSequence).CreateIndex(autoSequence => autoSequence.Guid);
            // A shortcut whose link id matches no value node's Guid is skipped and stays unlinked.
            foreach (var shortcut in allNodes.OfType<ShortcutAutoSequenceTreeViewNode>())
            {
                if (!autoSequencesByGuid.ContainsKey(shortcut.AutoSequenceLinkId))
                    continue;

                shortcut.From(autoSequencesByGuid[shortcut.AutoSequenceLinkId]);
            }
            return this;
        }


        /// <summary>
        /// Completes synchronously; the work is done by From before the task is returned.
        /// </summary>
        Task<object> IObjectInitializer<IciAutoSequenceTreeView>.FromAsync(IciAutoSequenceTreeView source, params object[] context)
        {
            return Task.FromResult(
                ((IObjectInitializer<IciAutoSequenceTreeView>)this).From(source, context));
        }


        /// <summary>
        /// Only folders are expanded. A folder with no entry in nodesByParent keeps its children
        /// unchanged. Otherwise its source children are converted, appended, and then expanded in
        /// turn, level by level.
        /// </summary>
        private void PopulateChildren(
            AutoSequenceTreeViewNode.AutoSequenceTreeViewNodeList nodes,
            Dictionary<string, List<Ion.Sdk.Ici.Data.AutoSequences.IciAutoSequenceTreeViewNode>> nodesByParent,
            params object[] context)
        {
            foreach (var folder in nodes.OfType<FolderAutoSequenceTreeViewNode>())
            {
                if (!nodesByParent.ContainsKey(folder.Id))
                    continue;

                folder.GetChildren()
                    .AddRange(nodesByParent[folder.Id].Select(sourceNode => AutoSequenceTreeViewNode.From(sourceNode, context)));

                PopulateChildren(folder.GetChildren(), nodesByParent, context);
            }
        }


        #endregion Ion.Sdk.Idi.IObjectInitializer<Ion.Sdk.Ici.Data.AutoSequences.IciAutoSequenceTreeView>
    }
}
