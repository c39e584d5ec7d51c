/*
 * A tree-view node that points at an auto sequence and converts to and from an
 * IciAutoSequenceTreeViewNode through attribute-driven mapping under IdiContext. The Map
 * attributes decide that Name and AutoSequenceLinkId are read from the source's "Name" and "Link"
 * members, and that AutoSequence passes through the listed value converter. A second initializer
 * interface hands out or replaces the held AutoSequence directly, without mapping. Every async
 * member does its work synchronously and returns an already-completed task.
 */
using System;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    public class ShortcutAutoSequenceTreeViewNode : AutoSequenceTreeViewNode, IObjectInitializer< IciAutoSequenceTreeViewNode >,
                                                    IObjectInitializer< AutoSequence >
    {
        internal const String TYPE_NAME = "Autotest";

        internal override String Type => TYPE_NAME;

        [Map( ValueConverter = typeof( NodeAutoSequenceToIciNodeLinkConverter ) )]
        public AutoSequence AutoSequence { get; private set; }

        [Map( Source = "Name" )]
        public override String Name { get; internal set; }
        
        /// <summary>
        /// Constant true for every instance; Type returns the same "Autotest" string as
        /// ValueAutoSequenceTreeViewNode, so Type alone cannot separate the two node kinds.
        /// </summary>
        public Boolean IsShortcut => true;

        [Map( Source = "Link" )]
        internal String AutoSequenceLinkId { get; set; }

        /// <summary>
        /// A null sequence is rejected here with ArgumentNullException, so nodes built through this
        /// constructor always start with a sequence.
        /// </summary>
        internal ShortcutAutoSequenceTreeViewNode( String id, AutoSequence autoSequence ) :
            base( id )
        {
            this.AutoSequence = autoSequence ??
                                throw new ArgumentNullException( nameof( autoSequence ),
                                                                 $"{nameof( autoSequence )} cannot be null" );
        }

        /// <summary>
        /// Leaves AutoSequence null until a From method or mapping assigns it.
        /// </summary>
        internal ShortcutAutoSequenceTreeViewNode() : base()
        {
        }

        #region IObjectInitializer< IciAutoSequenceTreeViewNode >

        /// <summary>
        /// Maps this node onto a freshly created IciAutoSequenceTreeViewNode, so the result never
        /// shares an instance with an earlier conversion.
        /// </summary>
        IciAutoSequenceTreeViewNode IObjectInitializer< IciAutoSequenceTreeViewNode >.ToObject() => Map< IdiContext >
           .From( this )
           .To< IciAutoSequenceTreeViewNode >( new IciAutoSequenceTreeViewNode() );

        Task< IciAutoSequenceTreeViewNode >
            IObjectInitializer< IciAutoSequenceTreeViewNode >.ToObjectAsync() => Task.FromResult(
            Map< IdiContext >.From( this )
                             .To< IciAutoSequenceTreeViewNode >( new IciAutoSequenceTreeViewNode() ) );

        /// <summary>
        /// Copies the source's mapped members onto this instance, passes args through to the mapper
        /// and returns whatever the mapper's To call returns.
        /// </summary>
        Object IObjectInitializer< IciAutoSequenceTreeViewNode >.From( IciAutoSequenceTreeViewNode source,
                                                                       params Object[] args ) =>
            Map< IdiContext >
               .From( source )
               .To( this, args );

        Task< Object >
            IObjectInitializer< IciAutoSequenceTreeViewNode >.FromAsync( IciAutoSequenceTreeViewNode source,
                                                                         params Object[] args ) => Task.FromResult< Object >(
                                                                             Map< IdiContext >
                                                                                .From( source )
                                                                                .To( this, args ) );

        #endregion

        #region IObjectInitializer< AutoSequence >

        /// <summary>
        /// Returns the held instance itself with no mapping, so it is null for a node built by the
        /// parameterless constructor and not yet filled.
        /// </summary>
        AutoSequence IObjectInitializer< AutoSequence >.ToObject() => AutoSequence;

        Task< AutoSequence > IObjectInitializer< AutoSequence >.ToObjectAsync() => Task.FromResult( AutoSequence );

        /// <summary>
        /// Replaces the held sequence, ignores args and returns this node; unlike the constructor
        /// it performs no null check.
        /// </summary>
        Object IObjectInitializer< AutoSequence >.From( AutoSequence source, params Object[] args )
        {
            AutoSequence = source;

            return this;
        }

        Task< Object > IObjectInitializer< AutoSequence >.FromAsync( AutoSequence source, params Object[] args )
        {
            AutoSequence = source;

            return Task.FromResult< Object >( this );
        }

        #endregion
    }
}
