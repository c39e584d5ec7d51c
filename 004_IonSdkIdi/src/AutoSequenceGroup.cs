using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Shared;
using Ion.Sdk.Framework;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Represents a grouping of one or more automatic sequences.
    /// </summary>
    /// <seealso cref="Ion.Sdk.Idi.AutoSequence" />
    public class AutoSequenceGroup : IObjectInitializer<IciAutoSequenceGroup>
    {
        private string name;

        private List<AttachedResource> attachedResources;

        private bool isInitialized;

        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            internal set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value", "The string value can not be null or empty.");
                }
                else
                {
                    name = value;
                }
            }
        }

        /// <summary>
        /// Gets the attached resources.
        /// </summary>
        /// <value>
        /// The attached resources.
        /// </value>
        public List<AttachedResource> AttachedResources => attachedResources;

        internal string Id { get; set; }

        /// <summary>
        /// Gets or sets the globally unique identifier.
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Gets the master region identifier.
        /// </summary>
        /// <value>
        /// The identifier of the master region.
        /// </value>
        public uint MasterRegionId { get; private set; }

        /// <summary>
        /// Gets the child region identifier.
        /// </summary>
        /// <value>
        /// The identifier of the child region.
        /// </value>
        public uint ChildRegionId { get; private set; }

        /// <summary>
        /// Sets the regions for a scan range on the master and child instruments.
        /// </summary>
        /// <param name="masterRegionId">The identifier of the scan range on the master instrument.</param>
        /// <param name="childRegionId">The identifier of the scan range on the child instrument.</param>
        public void SetRegions(uint masterRegionId, uint childRegionId)
        {
            var masterRegion = DataDisplayInfos.RegionInfoList.FirstOrDefault(x => x.Id == masterRegionId && x.MasterRegionInfoId == null);

            var childRegion = DataDisplayInfos.RegionInfoList.FirstOrDefault(x => x.Id == childRegionId && x.MasterRegionInfoId == (long)masterRegionId);

            MasterRegionId = masterRegionId;
            ChildRegionId = childRegionId;
        }

        /// <summary>
        /// Gets the file creator.
        /// </summary>
        [MapAttribute(Source = nameof(IciAutoSequenceGroup.Creator))]
        public string FileCreator { get; internal set; }

        /// <summary>
        /// Gets the assembly version.
        /// </summary>
        public string AssemblyVersion { get; internal set; }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// Gets the database version.
        /// </summary>
        public string DatabaseVersion { get; internal set; }

        /// <summary>
        /// Gets the automatic sequence wizard - tree view.
        /// </summary>
        /// <value>
        /// The automatic sequence wizard - tree view.
        /// </value>
        public AutoSequenceTreeView TreeView { get; }

        internal AutoSequenceGroup(string name, string guid)
        {
            this.name = name;
            Guid = guid;
            AssemblyVersion = typeof(AutoSequenceGroup).Assembly.GetName().Version.ToString();
            Owner = Environment.UserName;
            FileCreator = Path.GetFileName(typeof(DataDisplayInfos).Assembly.Location);
            TreeView = new AutoSequenceTreeView();
            attachedResources = new List<AttachedResource>();
        }

        /// <summary>
        /// Performs the initialization.
        /// </summary>
        protected void Initialize()
        {
            if (isInitialized)
            {
                return;
            }

            DatabaseVersion = DataDisplayInfos.VersionInfo;
            isInitialized = true;
        }

        /// <summary>
        /// Performs the asynchronous initialization.
        /// </summary>
        protected virtual async Task InitializeAsync()
        {
            if (isInitialized)
            {
                return;
            }

            var result = await DataDisplayInfosAsync.GetVersionInfo().ConfigureAwait(false);
            DatabaseVersion = result.Version;
            isInitialized = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoSequenceGroup"/> class.
        /// </summary>
        public AutoSequenceGroup() : this(string.Empty, SdkGuid.Create(36, true))
        {
        }

        IciAutoSequenceGroup IObjectInitializer<IciAutoSequenceGroup>.ToObject()
        {
            var index = new ConcurrentDictionary<string, IciAutoSequence>();
            var target = Map<IdiContext>.From(this).To(new IciAutoSequenceGroup());

            target.Resources.AddRange(AttachedResources.Select(a => a.ToObject<IciProjectResource>().ApplyConstraints()));
            target.TreeView.Nodes.AddRange(TreeView.GetChildren().MakeAFlatList().OfType<IObjectInitializer<IciAutoSequenceTreeViewNode>>().Select(a => a.ToObject()));

            var lookup = TreeView.GetAllAutoSequences().ToList();

            Parallel.ForEach(lookup, a =>
            {
                index[a.Guid] = a.ToObject<IciAutoSequence>();
            });

            lookup.ForEach(a =>
            {
                target.Data.AutoSequences.Add(index[a.Guid]);
            });

            return target;
        }

        async Task<IciAutoSequenceGroup> IObjectInitializer<IciAutoSequenceGroup>.ToObjectAsync()
        {
            var index = new ConcurrentDictionary<string, IciAutoSequence>();
            var target = Map<IdiContext>.From(this).To(new IciAutoSequenceGroup());

            foreach (var item in attachedResources)
            {
                var attachedResource = await item.ToObjectAsync<IciProjectResource>().ConfigureAwait(false);

                target.Resources.Add(attachedResource.ApplyConstraints());
            }

            foreach (var item in TreeView.GetChildren().MakeAFlatList().OfType<IObjectInitializer<IciAutoSequenceTreeViewNode>>())
            {
                var node = await item.ToObjectAsync().ConfigureAwait(false);

                target.TreeView.Nodes.Add(node);
            }

            var lookup = TreeView.GetAllAutoSequences().ToList();

            await Task.WhenAll(lookup.Select(async a =>
            {
                var obj = await a.ToObjectAsync<IciAutoSequence>().ConfigureAwait(false);

                index[a.Guid] = obj;
            })).ConfigureAwait(false);

            lookup.ForEach(a =>
            {
                target.Data.AutoSequences.Add(index[a.Guid]);
            });

            return target;
        }

        object IObjectInitializer<IciAutoSequenceGroup>.From(IciAutoSequenceGroup source, params object[] context)
        {
            if (!isInitialized)
            {
                Initialize();
            }

            context = context.Add(source.Data).Add(new Region(source.MasterRegionId, source.ChildRegionId));

            Map<IdiContext>.From(source).To(this, context);

            AttachedResources.AddRange(source.Resources.Select(c => c.Create(() => AttachedResource.From(c))));
            TreeView.From(source.TreeView, context);

            return this;
        }

        async Task<object> IObjectInitializer<IciAutoSequenceGroup>.FromAsync(IciAutoSequenceGroup source, params object[] context)
        {
            if (!isInitialized)
            {
                await InitializeAsync().ConfigureAwait(false);
            }

            context = context.Add(source.Data).Add(new Region(source.MasterRegionId, source.ChildRegionId));

            Map<IdiContext>.From(source).To(this, context);

            var resources = new List<AttachedResource>();

            foreach (var item in source.Resources)
            {
                var attachedResource = await AttachedResource.FromAsync(item).ConfigureAwait(false);

                resources.Add(attachedResource);
            }

            AttachedResources.AddRange(resources);

            await TreeView.FromAsync(source.TreeView, context).ConfigureAwait(false);

            return this;
        }
    }
}
