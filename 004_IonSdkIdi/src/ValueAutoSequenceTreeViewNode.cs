/*
 * A tree-view node that owns its auto sequence and reads and writes its Name through that
 * sequence's header instead of through mapping. Converting to an IciAutoSequenceTreeViewNode maps
 * this node onto a new instance. Converting from one requires args holding an IciAutoSequenceData
 * and a Region. It first maps the node's own members, then finds the sequence whose Guid matches
 * the source's Link and builds an AutoSequence for that region from it. The async form delegates
 * to the synchronous one.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Shared;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    [DebuggerDisplay( "{" + nameof( Name ) + "}" )]
    public class ValueAutoSequenceTreeViewNode : AutoSequenceTreeViewNode, IObjectInitializer< IciAutoSequenceTreeViewNode >
    {
        internal const String TYPE_NAME = "Autotest";

        internal override String Type => TYPE_NAME;

        /// <summary>
        /// Stays null after the parameterless constructor, and becomes null when From finds no
        /// matching Guid.
        /// </summary>
        private AutoSequence autoSequence = null;

        [Map( ValueConverter = typeof( NodeAutoSequenceToIciNodeLinkConverter ) )]
        public AutoSequence AutoSequence => autoSequence;

        /// <summary>
        /// Excluded from mapping because the value lives in the sequence header.
        /// </summary>
        [Map( Ignore = true )]
        public override String Name
        {
            // The null-conditional only covers a missing sequence, giving a null name.
            get => autoSequence?.Header.Name;

            // Dereferences autoSequence directly, so setting Name while no sequence is held throws
            // NullReferenceException.
            internal set => autoSequence.Header.Name = value;
        }

        internal ValueAutoSequenceTreeViewNode( String id,
                                                AutoSequence autoSequence ) : base( id )
        {
            if ( autoSequence == null )
            {
                throw new NullReferenceException( $"{nameof( autoSequence )} " );
            }

            this.autoSequence = autoSequence;
        }

        /// <summary>
        /// Generates a new id through SdkGuid.Create and delegates, so the null check above still
        /// applies.
        /// </summary>
        internal ValueAutoSequenceTreeViewNode( AutoSequence autoSequence ) : this( SdkGuid.Create( 36, true ), autoSequence )
        {
        }

        internal ValueAutoSequenceTreeViewNode() : base()
        {
        }

        #region IObjectInitializer< IciAutoSequenceTreeViewNode >

        IciAutoSequenceTreeViewNode IObjectInitializer< IciAutoSequenceTreeViewNode >.ToObject() =>
            Map< IdiContext >.From( this ).To< IciAutoSequenceTreeViewNode >( new IciAutoSequenceTreeViewNode() );

        Task< IciAutoSequenceTreeViewNode >
            IObjectInitializer< IciAutoSequenceTreeViewNode >.ToObjectAsync() =>
            Task.FromResult< IciAutoSequenceTreeViewNode >( Map< IdiContext >.From( this ).To<
                                                                IciAutoSequenceTreeViewNode >(
                                                                new IciAutoSequenceTreeViewNode() ) );

        Object IObjectInitializer< IciAutoSequenceTreeViewNode >.From( IciAutoSequenceTreeViewNode source,
                                                                       params Object[] args )
        {
            // Arguments are searched by type, so their order does not matter; the first match wins
            // and later duplicates are ignored.
            var autoSequenceData = args.OfType< IciAutoSequenceData >().FirstOrDefault();

            if ( autoSequenceData == null )
            {
                throw new ArgumentException(
                    $"Missing {nameof( IciAutoSequenceData )} type in arguments, but it's required" );
            }

            // A boxed Region matches OfType<Region?>, and FirstOrDefault yields null when no
            // Region is present.
            var region =
                args.OfType< Region? >().FirstOrDefault();

            if ( region == null )
            {
                throw new ArgumentException( $"Missing {nameof( Region )} type in arguments, but it's required" );
            }

            // Mapping runs before the lookup below, with the same args passed through.
            Map< IdiContext >.From( source ).To( this, args );

            // Matching is ordinal and case-sensitive, so Guid "abc" does not match Link "ABC";
            // with no match the field is set to null, discarding any earlier sequence.
            autoSequence = autoSequenceData.AutoSequences
                                           .FirstOrDefault( c => string.CompareOrdinal( c.Guid, source.Link ) == 0 )
                                           ?.Create( () => new AutoSequence( region.Value ), args );

            return this;
        }

        /// <summary>
        /// Casts to the interface because the synchronous From is an explicit implementation; its
        /// exceptions are thrown from this call itself rather than stored in the returned task.
        /// </summary>
        Task< Object > IObjectInitializer< IciAutoSequenceTreeViewNode >.FromAsync( IciAutoSequenceTreeViewNode source,
                                                                                    params Object[] args ) =>
            Task.FromResult< Object >( ( ( IObjectInitializer< IciAutoSequenceTreeViewNode > )
                                         this ).From( source, args ) );

        #endregion
    }
}
