using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
  /// <summary>Defines a Folder node in the <see cref="AutoSequence"/> tree view hierarchy.</summary>
  [DebuggerDisplay("{Name}")]
  public class FolderAutoSequenceTreeViewNode : AutoSequenceTreeViewNode, IObjectInitializer<IciAutoSequenceTreeViewNode>
  {
    #region Constants

    internal const string TYPE_NAME = "Folder";

    #endregion

    #region Fields

    private readonly AutoSequenceTreeViewNodeList children;

    #endregion

    #region Internal Properties

    /// <inheritdoc />
    internal override string Type { get { return TYPE_NAME; } }

    #endregion

    #region Public Properties

    /// <summary>Converts the value of a ICI array name property in <see cref="IciAutoSequenceTreeViewNode"/> into a string.</summary>
    /// <summary>Gets the the name of the node as displayed in the tree view hierarchy.</summary>
    public override string Name { get; internal set; }

    /// <summary>Gets the collection of <see cref="AutoSequenceTreeViewNode"/> owned by the node.</summary>
    public IList<AutoSequenceTreeViewNode> Children
    {
      get { return this.children; }
    }

    #endregion

    #region Internal Methods

    /// <summary>Gets the list of children nodes.</summary>
    /// <returns>Returns the list of  <see cref="AutoSequenceTreeViewNode"/>.</returns>
    internal  AutoSequenceTreeViewNodeList GetChildren()
    {
      return this.children;
    }

    #endregion

    #region Constructors

    internal FolderAutoSequenceTreeViewNode(string guid)
        : base(guid)
    {
      this.children = new AutoSequenceTreeViewNodeList(this);
    }

    /// <summary>Creates a new instance of an ICI tree view node.</summary>
    public FolderAutoSequenceTreeViewNode()
    {
      this.children = new AutoSequenceTreeViewNodeList(this);
    }

    #endregion

    #region IObjectInitializer<IciAutoSequenceTreeViewNode> implementation

    IciAutoSequenceTreeViewNode IObjectInitializer<IciAutoSequenceTreeViewNode>.ToObject()
    {
      return Map<IdiContext>.From(this).To(new IciAutoSequenceTreeViewNode());
    }

    Task<IciAutoSequenceTreeViewNode> IObjectInitializer<IciAutoSequenceTreeViewNode>.ToObjectAsync()
    {
      return Task.FromResult(Map<IdiContext>.From(this).To(new IciAutoSequenceTreeViewNode()));
    }

    object IObjectInitializer<IciAutoSequenceTreeViewNode>.From(IciAutoSequenceTreeViewNode ici, params object[] param)
    {
      return Map<IdiContext>.From(ici).To(this);
    }

    Task<object> IObjectInitializer<IciAutoSequenceTreeViewNode>.FromAsync(IciAutoSequenceTreeViewNode item, params object[] param)
    {
      return Task.FromResult((object)Map<IdiContext>.From(item).To(this));
    }

    #endregion

    #region Static Methods

    /// <summary>Converts string <paramref name="folder"></paramref> to a new instance of a <see cref="FolderAutoSequenceTreeViewNode"/>.</summary>
    /// <param name="folder">The string to be converted.</param>
    /// <returns>Returns a new instance of <see cref="FolderAutoSequenceTreeViewNode"/>.</returns>
    public static implicit operator FolderAutoSequenceTreeViewNode(string folder)
    {
      return new FolderAutoSequenceTreeViewNode { Name = folder };
    }
    #endregion
  }
}
