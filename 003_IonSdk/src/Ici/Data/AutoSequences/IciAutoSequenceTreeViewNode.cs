/*
 * One entry of a group's tree view: an id, a type, a name, a link, a parent id and a shortcut
 * flag. Copy makes a new node with the same six values.
 */
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceTreeViewNode : IciDataObject<IciAutoSequenceTreeViewNode> {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Link is filled from a source member named AutoSequence.
        /// </summary>
        [Map(Source = "AutoSequence")]
        public string Link { get; set; }

        /// <summary>
        /// ParentId is filled from a source member named Parent, so it links the node to its parent
        /// node.
        /// </summary>
        [Map(Source = "Parent")]
        public string ParentId { get; set; }

        public bool IsShortcut { get; set; }

        public override IciAutoSequenceTreeViewNode Copy() { return new IciAutoSequenceTreeViewNode(this); }

        public IciAutoSequenceTreeViewNode() { }

        internal IciAutoSequenceTreeViewNode(IciAutoSequenceTreeViewNode source) {
            Id = source.Id;
            Type = source.Type;
            Name = source.Name;
            Link = source.Link;
            ParentId = source.ParentId;
            IsShortcut = source.IsShortcut;
        }
    }
}
