using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Log;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Framework;
using Ion.Sdk.Framework.Mapper;


namespace Ion.Sdk.Idi
{
    /// <summary>
    /// This is the workspace, which contains all relevant data required for an instrumentation project.
    /// </summary>
	public class Workspace : IObjectInitializer<IciProject>
	{
        private string name;

        [Obsolete( "Use DataDisplayInfosAsync()" )]
        private static IInfoRepository DataDisplayInfos => InfoRepository.Default;
        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;
        
        const string INVALID_NAME_CHARACTERS = "\".\\/;:*?<>|'";

		internal string AssemblyVersion { get; set; }
        internal string DatabaseVersion { get; set; }
		internal string LastUsedDataDisplayVersion { get; set; }
		/// <summary>
		/// Gets the creator of the workspace.
		/// </summary>
		public string Creator { get; internal set; }
		/// <summary>
		/// Gets the owner of the workspace.
		/// </summary>
		public string Owner { get; internal set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                    name = "";
                else
                {

                    if (value.Length > 80)
                        throw new ArgumentException("A workspace name cannot contain more than 80 characters");
                    name = System.Text.RegularExpressions.Regex.Replace(value, "[" + INVALID_NAME_CHARACTERS + "]", "");
                }
            }
        }

        /// <summary>
        /// Gets the structure objects.
        /// </summary>
        /// <value>The structure objects.</value>
        public StructureObject.StructureObjectList StructureObjects { get; } = new StructureObject.StructureObjectList(null);

        /// <summary>
        /// Gets the instruments.
        /// </summary>
        /// <value>The instruments.</value>
        public List<Instrument> Instruments { get; } = new List<Instrument>();

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <value>The metadata.</value>
        public List<MetaDatum> Metadata { get; } = new List<MetaDatum>();

        public List<ILogMessage> Log { get; } = new List<ILogMessage>();

        /// <summary>
        /// Gets the region.
        /// </summary>
        /// <value>The region.</value>
        public Region Region
        {
            get;
            internal set;
        }

        public DateTime? LastSavedDate { get; internal set; }

        /// <summary>
        /// Returns true if the instrument collection of the pool contains any instruments.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has instruments; otherwise, <c>false</c>.
        /// </value>
        public bool HasInstruments => Instruments.Count > 0;

        /// <summary>
        /// Gets the collection of users, which are registered to the pool.
        /// </summary>
        /// <value>The users.</value>
        public IEnumerable< User > Users => users;

        /// <summary>
        /// Returns true if the user collection of the pool contains any users.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has users; otherwise, <c>false</c>.
        /// </value>
        public bool HasUsers => users.Count > 0;

        private List<User> users = new List<User>();

        /// <summary>
        /// Gets the attached resources.
        /// </summary>
        /// <value>The attached resources.</value>
        public List<AttachedResource> AttachedResources { get; } = new List<AttachedResource>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Workspace"/> class.
        /// </summary>
        internal Workspace()
		{
			this.AssemblyVersion = typeof( Workspace ).Assembly.GetName().Version.ToString();
			this.Creator = "";
			this.LastSavedDate = DateTime.Now;
			this.Owner = "";
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="Workspace" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="region">The region.</param>
        private Workspace( string name, Region region ) : this()
        {
            DatabaseVersion = DataDisplayInfos.VersionInfo;
            LastUsedDataDisplayVersion = DataDisplayInfos.VersionInfo;
            Name = name;
            Region = region;
        }

        private Workspace( Region region ) : this( "", region )
        {
        }

        IciProject IObjectInitializer<IciProject>.ToObject()
        {
            var iciProject = Map<IdiContext>.From( this ).To<IciProject>();
            iciProject.InRegion.ChildRegionId = Region.ChildRegionId;
            iciProject.InRegion.RegionId = Region.RegionId;

            iciProject.Resources.AddRange( AttachedResources.Select( a => a.ToObject() ) );
            iciProject.Instruments.AddRange( Instruments.Select( a => Map<IdiContext>.From( a ).To<IciInstrument>() ) );
            iciProject.Users.AddRange( Users.Select( a => Map<IdiContext>.From( a ).To<IciUser>() ) );
            iciProject.StructureObjects.AddRange( StructureObjects.Select( a => a.ToObject() ) );
            iciProject.Metadata.AddRange( Metadata.Select( a => new KeyValuePair<string, string>( a.Key, a.Value ) ) );
            iciProject.Log.AddRange( Log.Select( a => new IciLogMessage { Text = a.Text, Type = a.Type } ) );

            return iciProject;
        }

        async Task<IciProject> IObjectInitializer<IciProject>.ToObjectAsync()
        {
            var iciProject = Map<IdiContext>.From( this ).To<IciProject>();
            iciProject.InRegion.ChildRegionId = Region.ChildRegionId;
            iciProject.InRegion.RegionId = Region.RegionId;

            foreach( var resource in AttachedResources )
                iciProject.Resources.Add( await resource.ToObjectAsync() );
            iciProject.Instruments.AddRange( Instruments.Select( a => Map<IdiContext>.From( a ).To<IciInstrument>() ) );
            iciProject.Users.AddRange( Users.Select( a => Map<IdiContext>.From( a ).To<IciUser>() ) );

            foreach( var so in StructureObjects )
                iciProject.StructureObjects.Add( await so.ToObjectAsync() );

            iciProject.Metadata.AddRange( Metadata.Select( a => new KeyValuePair<string, string>( a.Key, a.Value ) ) );
            iciProject.Log.AddRange( Log.Select( a => new IciLogMessage { Text = a.Text, Type = a.Type } ) );

            return iciProject;
        }

        object IObjectInitializer<IciProject>.From( IciProject source, params object[] context )
        {
            Map<IdiContext>.From( source ).To<Workspace>( this, context );
            Region = new Region( source.InRegion.RegionId, source.InRegion.ChildRegionId );

            AttachedResources.AddRange( source.Resources.Select( resource => AttachedResource.From( resource ) ) );
            Instruments.AddRange( source.Instruments.Select( instrument => Map<IdiContext>.From( instrument ).To<Instrument>() ) );
            users.AddRange( source.Users.Select( user => Map<IdiContext>.From( user ).To<User>() ) );

            foreach( var item in source.StructureObjects )
                StructureObjects.Add( StructureObject.From( item, ArrayExtensions.Add<object>( context, this ).AddSingle( Region ) ) );

            Metadata.AddRange( source.Metadata.Select( pair => new MetaDatum { Key = pair.Key, Value = pair.Value } ) );
            Log.AddRange( source.Log.Select( message => new LogMessage().From( message ) ).ToArray() );

            return this;
        }

        async Task<object> IObjectInitializer<IciProject>.FromAsync( IciProject source, params object[] context )
        {
            Map<IdiContext>.From( source ).To<Workspace>( this, context );
            Region = new Region( source.InRegion.RegionId, source.InRegion.ChildRegionId );

            foreach( var aid in source.Resources )
                AttachedResources.Add( await AttachedResource.FromAsync( aid ) );
            Instruments.AddRange( source.Instruments.Select( a => Map<IdiContext>.From( a ).To<Instrument>() ) );
            users.AddRange( source.Users.Select( a => Map<IdiContext>.From( a ).To<User>() ) );

            var eo = await Task.WhenAll( source.StructureObjects.Select( item => StructureObject.FromAsync( item, ArrayExtensions.Add<object>( context, this ).AddSingle( Region ) ) ) );
            StructureObjects.AddRange( eo );

            Metadata.AddRange( source.Metadata.Select( a => new MetaDatum { Key = a.Key, Value = a.Value } ) );
            Log.AddRange( source.Log.Select( a => new LogMessage().From( a ) ) );

            return this;
        }

        /// <summary>
        /// Creates a new workspace with the specified name for the given region.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="region">The region.</param>
        /// <returns>A workspace object.</returns>
        public static Workspace Create(string name, Region region)
        {
            return new Workspace { Name = name, Region = region, DatabaseVersion = DataDisplayInfos.VersionInfo, LastUsedDataDisplayVersion = DataDisplayInfos.VersionInfo };
        }

        public static async Task<Workspace> CreateAsync( string name, Region region )
        {
            var vInfo = await DataDisplayInfosAsync.GetVersionInfo();
            return new Workspace { Name = name, Region = region, DatabaseVersion = vInfo.Version, LastUsedDataDisplayVersion = vInfo.Version };
        }

        public static Task<Workspace> CreateAsync( Region region )
        {
            return CreateAsync( "", region );
        }
	}
}
