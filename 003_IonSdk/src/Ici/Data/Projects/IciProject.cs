/*
 * Holds one project's descriptive strings, its region and its lists of resources, structure
 * objects, instruments, users, metadata pairs and log messages. Copy builds an independent project
 * through the copy constructor, which copies the scalar properties, rebuilds the region and adds
 * each listed element's own Copy. Copy then fills Metadata and Log, which the constructor leaves
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Log;

namespace Ion.Sdk.Ici.Data.Projects
{
    internal class IciProject : IciDataObject<IciProject>
    {
        private List<IciProjectResource> resources;

        private List<StructureObjects.IciStructureObject> structureObjects;

        private List<IciInstrument> instruments;

        public string Name { get; set; }

        public List<IciProjectResource> Resources => resources;

        public string Creator { get; set; }

        public string AssemblyVersion { get; set; }

        public string Owner { get; set; }

        public string DatabaseVersion { get; set; }

        public string LastUsedDataDisplayVersion { get; set; }

        public string LastSavedDate { get; set; }

        public IciRegion InRegion { get; set; } = new IciRegion();

        public List<StructureObjects.IciStructureObject> StructureObjects => structureObjects;

        public List<IciInstrument> Instruments => instruments;

        public List<IciUser> Users { get; } = new List<IciUser>();

        public List<KeyValuePair<string, string>> Metadata { get; } =
            new List<KeyValuePair<string, string>>();

        public List<IciLogMessage> Log { get; } = new List<IciLogMessage>();

        /// <summary>
        /// Allocates the three backing lists, so their read-only properties are non-null from
        /// construction on.
        /// </summary>
        public IciProject()
        {
            resources = new List<IciProjectResource>();
            structureObjects = new List<StructureObjects.IciStructureObject>();
            instruments = new List<IciInstrument>();
        }

        /// <summary>
        /// Chains to this() first so the backing lists exist before they are filled. Metadata and
        /// Log are not copied here, so direct callers get them empty.
        /// </summary>
        internal IciProject(IciProject project) : this()
        {
            AssemblyVersion = project.AssemblyVersion;
            // Builds a new region from the source's region rather than sharing the reference.
            InRegion = new IciRegion(project.InRegion);
            DatabaseVersion = project.DatabaseVersion;
            Creator = project.Creator;
            Owner = project.Owner;
            LastSavedDate = project.LastSavedDate;
            LastUsedDataDisplayVersion = project.LastUsedDataDisplayVersion;
            Name = project.Name;

            project.instruments.ForEach(value => instruments.Add(value.Copy()));
            project.resources.ForEach(value => resources.Add(value.Copy()));
            foreach (var structureObject in project.structureObjects)
            {
                structureObjects.Add(structureObject.Copy());
            }
            Users.AddRange(project.Users.Select(user => user.Copy()));
        }

        public override IciProject Copy()
        {
            var project = new IciProject(this);

            // The string pairs are added as they are, so later changes to either list leave the
            // other unchanged.
            project.Metadata.AddRange(Metadata);
            // Creates new message objects holding only Type and Text, so the two logs share no
            // message instances.
            project.Log.AddRange(Log.Select(message => new IciLogMessage { Type = message.Type, Text = message.Text }));

            return project;
        }
    }
}
