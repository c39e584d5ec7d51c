using Ion.Sdk.Ddr;
using Ion.Sdk.Framework;
using Ion.Sdk.Ubasic;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary> Base-class for a measurement member. </summary>
    /// <typeparam name="TInfo">
    /// The type of the data display information.
    /// </typeparam>
    public abstract class MeasurementMember<TInfo>: ValueContainer<TInfo>, IMeasurementMember, IIdentifiableObject, IScriptedObjectProvider
        where TInfo: class, Ion.Sdk.Ddr.IValueInfo, IIdentifiableObject, IParameterValueInfoList
    {
        /* Private instances. */
        private IScriptedObject scriptedObject;
        /// <summary>
        /// Filtered list is computed on first use and then kept, so a later change of Region or
        /// Info does not change it. The sync and async getters share this field.
        /// </summary>
        private List<IParameterValueInfo> parameterValueInfoList;
        /// <summary>
        /// Static per closed generic type, so each TInfo gets its own cache shared by all instances
        /// of that type.
        /// </summary>
        private static readonly DdIndexedCache<TInfo> index = new DdIndexedCache<TInfo>();

        /// <summary>
        /// Marked obsolete to steer callers toward the async repository; only ResolveInfo still
        /// uses it.
        /// </summary>
        [Obsolete]
        private static IInfoRepository DataDisplayInfos => InfoRepository.Default;

        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        /// <summary> Get the measurement parameter. </summary>
        /// <value>
        /// The parameter.
        /// </value>
        public Measurement Measurement { get; }

        /// <summary>
        /// Gets the parameter value information enumeration. The implementation filters the list
        /// based on the region.
        /// </summary>
        /// <returns>
        /// The parameter value information enumeration.
        /// </returns>
        protected override IEnumerable<IParameterValueInfo> GetParameterValueInfoList() =>
            this.parameterValueInfoList ?? 
            ( this.parameterValueInfoList = ((IParameterValueInfoList) this.Info).ValueInfoList.Where( a => this.Region.IsInRegion( a.SimpleRegionInfoList ) ).ToList() );

        /// <summary>
        /// Gets the asynchronous parameter value information enumeration. The implementation filters
        /// the list based on the region.
        /// </summary>
        /// <returns>
        /// The asynchronous parameter value information enumeration.
        /// </returns>
        protected override async Task<IEnumerable<IParameterValueInfo>> GetParameterValueInfoListAsync() =>
            this.parameterValueInfoList ??
            ( this.parameterValueInfoList = (await ((IParameterValueInfoList) this.Info).GetValueInfoListAsync())
                .Where( a => this.Region.IsInRegion( a.SimpleRegionInfoList ) )
                .ToList() );

        /// <summary>
        /// A member without info is never modifiable; a member without a measurement follows only
        /// the info check.
        /// </summary>
        internal override bool IsModifiable => 
            this.Info is object && ( this.Measurement is null || this.Measurement.IsModifiable );

        /// <summary> Gets the allows custom values. </summary>
        /// <value>
        /// True if this object allows custom values, false if not.
        /// </value>
        public override bool AllowsCustomValues => !PredefinedValues.Any();

        /// <summary> Initializes a new instance of the <see cref="MeasurementMember{TInfo}"/> class.
        /// </summary>
        /// <param name="info">
        /// The information.
        /// </param>
        /// <param name="region">
        /// The region.
        /// </param>
        /// <param name="measurement">
        /// The measurement.
        /// </param>
        protected MeasurementMember( TInfo info, Region region, Measurement measurement ) : base( info, region )
        {
            this.Measurement = measurement;
        }

        /// <summary> Initializes this object. </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Runs after base initialization so CreateScriptedObject can use state set up there. A
            // result that is not an IScriptedObject is stored as null.
            this.scriptedObject = this.CreateScriptedObject() as IScriptedObject;
        }

        /// <summary> Initializes the scripted object asynchronously.</summary>
        /// <returns>
        /// An asynchronous representation.
        /// </returns>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            this.scriptedObject = this.CreateScriptedObject() as IScriptedObject;
        }

        /// <summary> Creates scripted object. </summary>
        /// <returns>
        /// The new scripted object.
        /// </returns>
        protected abstract object CreateScriptedObject();

        /// <summary>
        /// Null until Initialize or InitializeAsync has run.
        /// </summary>
        IScriptedObject IScriptedObjectProvider.GetScriptedObject() => this.scriptedObject;

        IValueInfo IMeasurementMember.Info => this.Info;

        Measurement IMeasurementMember.Measurement => this.Measurement;

        /// <summary>
        /// The identity seen through IIdentifiableObject is BaseId, not the id of the info.
        /// </summary>
        int IIdentifiableObject.Id => this.BaseId;

        /// <summary>
        /// Resolves info from the local storage.
        /// </summary>
        /// <param name="id">
        /// A unique identifier.
        /// </param>
        /// <returns>
        /// Data display information.
        /// </returns>
        protected static TInfo ResolveInfo( int id ) => index.Get( DataDisplayInfos, id );

        /// <summary>
        /// Resolves info asynchronously from the local storage.
        /// </summary>
        /// <param name="id">
        /// A unique identifier.
        /// </param>
        /// <returns>
        /// The task results in the resulting data display information.
        /// </returns>
        protected static Task<TInfo> ResolveInfoAsync( int id ) => index.GetAsync( DataDisplayInfosAsync, id );

        /* A dd indexed cache. */
        private class DdIndexedCache<T>
            where T : class, IValueInfo, IIdentifiableObject, IParameterValueInfoList
        {
            /// <summary>
            /// Cache of id-to-info indexes, one per repository, keyed by the repository's hash
            /// code; two repositories with equal hash codes share one index. Only the outer map is
            /// concurrent; each inner index is built once and then only read.
            /// </summary>
            private readonly ConcurrentDictionary<int, Dictionary<int,T>> indexByRepository = 
                new ConcurrentDictionary<int, Dictionary<int,T>>();

            public T Get( IInfoRepository repository, int id )
            {
                var repositoryKey = repository.GetHashCode();
                // Check-then-add is not atomic: concurrent first calls for one repository may each
                // build the full index, and the last write wins. Both results come from the same
                // list, so the extra work is the only cost.
                var dict = this.indexByRepository.ContainsKey( repository.GetHashCode() )
                           ? this.indexByRepository[repositoryKey]
                           : (this.indexByRepository[repositoryKey] = repository.Measurement.GetList<T>().CreateIndex( x => ((IIdentifiableObject) x).Id ));
                // Returns null for an id not in the repository's list, since T is a reference
                // type.
                return !dict.TryGetValue( id, out var value ) ? default : value;
            }

            public async Task<T> GetAsync( IInfoRepositoryAsync repository, int id )
            {
                var repositoryKey = repository.GetHashCode();
                // Same per-repository caching as the synchronous path, and the same map, so an
                // index built by either path serves both when the hash codes match.
                var dict = this.indexByRepository.ContainsKey( repository.GetHashCode() )
                    ? this.indexByRepository[repositoryKey]
                    : ( this.indexByRepository[repositoryKey] = (await repository.Measurement.GetListAsync<T>()).CreateIndex( a => ((IIdentifiableObject) a).Id ));
                return !dict.TryGetValue( id, out var value ) ? default : value;
            }
        }
    }
}
