/*
 * One auto-sequence group: its name, guid, region ids, creator, owner and version strings,
 * resources, a tree view and the sequence data. Every constructor chains to the default one, so
 * the resources list, tree view and data are never null after construction. The copying
 * constructor copies the plain values, then swaps in deep copies of the resources, the tree view
 * and the data.
 */
using System.Collections.Generic;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.AutoSequences {
    class IciAutoSequenceGroup : IciDataObject<IciAutoSequenceGroup> {
        public string Name { get; set; }

        private List<IciProjectResource> resources;
        public List<IciProjectResource> Resources => resources;

        public string Guid { get; set; }

        public uint MasterRegionId { get; set; }
        public uint ChildRegionId { get; set; }

        /// <summary>
        /// Creator is filled from a source member named FileCreator.
        /// </summary>
        [Map(Source = "FileCreator")]
        public string Creator { get; set; }

        public string AssemblyVersion { get; set; }
        public string Owner { get; set; }

        public string DatabaseVersion { get; set; }

        private IciAutoSequenceTreeView autoSequenceTreeView;
        public IciAutoSequenceTreeView TreeView => autoSequenceTreeView;

        private IciAutoSequenceData autoSequenceData;
        public IciAutoSequenceData Data => autoSequenceData;

        public override IciAutoSequenceGroup Copy() {
            return new IciAutoSequenceGroup(this);
        }

        public IciAutoSequenceGroup() {
            resources = new List<IciProjectResource>();
            autoSequenceTreeView = new IciAutoSequenceTreeView();
            autoSequenceData = new IciAutoSequenceData();
        }

        /// <summary>
        /// Only the name and guid are set here; the other strings stay null and both region ids
        /// stay 0.
        /// </summary>
        public IciAutoSequenceGroup(string name, string guid) : this() {
            Name = name;
            Guid = guid;
        }

        internal IciAutoSequenceGroup(IciAutoSequenceGroup source) : this() {
            Name = source.Name;
            Guid = source.Guid;
            Creator = source.Creator;
            Owner = source.Owner;
            DatabaseVersion = source.DatabaseVersion;
            AssemblyVersion = source.AssemblyVersion;
            MasterRegionId = source.MasterRegionId;
            ChildRegionId = source.ChildRegionId;

            // Resources are copied one by one, in source order, into the list made by this().
            foreach (var resource in source.resources) {
                resources.Add(resource.Copy());
            }

            // These copies replace the empty tree view and data made by this(), so the copy shares
            // neither with the source.
            autoSequenceTreeView = source.autoSequenceTreeView.Copy();
            autoSequenceData = source.autoSequenceData.Copy();
        }
    }
}
