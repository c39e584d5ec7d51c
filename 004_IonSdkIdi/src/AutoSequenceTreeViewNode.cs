using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
  /// <summary>Represents a node within the <see cref="AutoSequence"/> tree view hierarchy.</summary>
  public abstract class AutoSequenceTreeViewNode
  {
    #region Internal Classes

    /// <summary>Represents a converter for a specific ICI array parent ID property in an <see cref="AutoSequence"/> tree view node and a <see cref="FolderAutoSequenceTreeViewNode"/> ('s ID property).</summary>
    internal  class NodeToIciNodeParentIdConverter : ValueConverter
    {
      #region Constants

      private const string NotDefinedId = "-1";

      #endregion

      #region Overridden Methods

      /// <inheritdoc/>
      public override object Convert(object value, Type objectType, params object[] parameter)
      {
        return value;
      }

      /// <inheritdoc/>
      public override object ConvertBack(object value)
      {
        var nodeValue = (value as FolderAutoSequenceTreeViewNode)?.Id;

        return  nodeValue == null ? NotDefinedId : nodeValue;
      }

      #endregion
    }

    /// <summary>Represents a converter for a specific ICI array link property in an <see cref="AutoSequence"/> tree view node and the <see cref="AutoSequence"/> GUID property.</summary>
    internal  class NodeAutoSequenceToIciNodeLinkConverter : ValueConverter
    {
      #region Overridden Methods

      /// <inheritdoc/>
      public override object Convert(object value, Type objectType, params object[] parameter)
      {
        return value;
      }

      /// <inheritdoc/>
      public override object ConvertBack(object value)
      {
        var nodeValue = value as AutoSequence;

        if (nodeValue == null)
          return null;

        return nodeValue.Guid;
      }

      #endregion
    }

    /// <summary>Represents a list of <see cref="AutoSequenceTreeViewNode"/>s forming a tree.</summary>
    public class AutoSequenceTreeViewNodeList : IList<AutoSequenceTreeViewNode>
    {
      #region Fields

      private List<AutoSequenceTreeViewNode> list;
      private FolderAutoSequenceTreeViewNode parent;

      #endregion

      #region Private Methods

      private void AddToList(AutoSequenceTreeViewNode item, Action<AutoSequenceTreeViewNode> action)
      {
        if (item == null)
          return;

        if (item.ownerList == this)
          return;

        action(item);

        if (item.ownerList != null)
          item.ownerList.Remove(item);

        item.ownerList = this;
      }

      /// <summary>Makes a flat list out of a list of <see cref="AutoSequenceTreeViewNode"/>s irrespective of their tree structure.</summary>
      /// <param name="tree">The tree.</param>
      static private IEnumerable<AutoSequenceTreeViewNode> MakeAFlatList(AutoSequenceTreeViewNodeList tree)
      {
        var result = new List<AutoSequenceTreeViewNode>();

        foreach (var node in tree)
        {
          var folder = node as FolderAutoSequenceTreeViewNode;

          result.Add(node);

          if (folder != null)
          {
            if (folder.GetChildren().Count > 0)
            result.AddRange(MakeAFlatList(folder.GetChildren()));
          }
        }

        return result;
      }

      #endregion

      #region Public Properties

      /// <inheritdoc/>
      public AutoSequenceTreeViewNode this[int index]
      {
        get
        {
          return this.list[index];
        }
        set
        {
          var oldItem = this.list[index];

          this.AddToList(value, delegate(AutoSequenceTreeViewNode item) { this.list[index] = item; oldItem.ownerList = null; });
        }
      }

      /// <inheritdoc/>
      public  int Count { get { return this.list.Count; } }
      /// <inheritdoc/>
      public  bool IsReadOnly { get { return false; } }

      #endregion

      #region Public Methods

      /// <inheritdoc/>
      public void Add(AutoSequenceTreeViewNode item)
      {
        this.AddToList(item, delegate(AutoSequenceTreeViewNode i) { this.list.Add(i); });
      }

      /// <summary>
      /// Adds a collection of objects to the current instance of the <see cref="AutoSequenceTreeViewNodeList"/>.
      /// </summary>
      /// <param name="collection">A <see cref="IEnumerator{T}"/> (where T is <see cref="AutoSequenceTreeViewNode"/>) of objects to be added.</param>
      public void AddRange(IEnumerable<AutoSequenceTreeViewNode> collection)
      {
        foreach (var item in collection)
        {
          this.Add(item);
        }
      }

      /// <inheritdoc/>
      public void Clear()
      {
        while (Count > 0)
        {
          this.RemoveAt(0);
        }
      }

      /// <inheritdoc/>
      public bool Contains(AutoSequenceTreeViewNode item)
      {
        return this.list.Contains(item);
      }

      /// <summary>
      /// Copies the elements of the current instance of <see cref="AutoSequenceTreeViewNodeList"></see> to an array,
      /// starting at a particular System.Array index.
      /// </summary>
      /// <param name="array">The one-dimensional Array that is the destination of the elements copied from <see cref="AutoSequenceTreeViewNodeList"/>.
      /// The Array must have zero-based indexing.</param>
      /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
      public void CopyTo(AutoSequenceTreeViewNode[] array, int arrayIndex)
      {
        this.list.CopyTo(array, arrayIndex);
      }

      /// <inheritdoc/>
      public IEnumerator<AutoSequenceTreeViewNode> GetEnumerator()
      {
        return this.list.GetEnumerator();
      }

      /// <inheritdoc/>
      public int IndexOf(AutoSequenceTreeViewNode item)
      {
        return this.list.IndexOf(item);
      }

      /// <summary>Inserts an item to the current instance of the <see cref="AutoSequenceTreeViewNodeList"/>.</summary>
      /// <param name="index">The zero-based index at which item should be inserted.</param>
      /// <param name="item">The object to insert into the <see cref="AutoSequenceTreeViewNodeList"/>.</param>
      public void Insert(int index, AutoSequenceTreeViewNode item)
      {
        this.AddToList(item, delegate(AutoSequenceTreeViewNode i) { this.list.Insert(index, i); });
      }

      /// <summary>Inserts a collection of objects to the current instance of the <see cref="AutoSequenceTreeViewNodeList"/>.</summary>
      /// <param name="index">The zero-based index at which item should be inserted.</param>
      /// <param name="collection">A collection of <see cref="AutoSequenceTreeViewNode"/> to be inserted into the <see cref="FolderAutoSequenceTreeViewNode"/>.</param>
      public void InsertRange(int index, IEnumerable<AutoSequenceTreeViewNode> collection)
      {
        var array = collection.ToArray();

        for (int i = 0; i < array.Length; i++)
          this.Insert(index + i, array[i]);
      }

      /// <inheritdoc/>
      public bool Remove(AutoSequenceTreeViewNode item)
      {
        var result = this.list.Remove(item);

        if (result)
          item.ownerList = null;

        return result;
      }

      /// <inheritdoc/>
      public void RemoveAt(int index)
      {
        var oldItem = this.list[index];

        this.list.RemoveAt(index);
        oldItem.ownerList = null;
      }

      /// <summary>Removes count items from the <see cref="AutoSequenceTreeViewNodeList"/> starting at index.</summary>
      /// <param name="index">The zero-based index where the items will be removed from the current instance of the <see cref="AutoSequenceTreeViewNodeList"/>.</param>
      /// <param name="count">The number of elements to remove.</param>
      public void RemoveRange(int index, int count)
      {
        for (int i = 0; i < count; i++)
          this.RemoveAt(index);
      }

      /// <inheritdoc/>
      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.list.GetEnumerator();
      }

      #endregion

      #region Internal Properties

      /// <summary>Returns the owner node.</summary>
      /// <remarks><para>If this tree view node is at the root level of the list it will return <see langword="null"/>. 
      /// The root level is the root folder of displayed tree view in Studio because any nodes added to this root folder are
      /// identified with ID -1 in the ICI storage.</para></remarks>
      internal FolderAutoSequenceTreeViewNode Parent { get { return this.parent; } }

      #endregion

      #region Public Methods

      /// <summary>Makes a flat list out of the tree.</summary>
      /// <remarks><para>This method is useful if you need to avoid processing the tree recursively or if you need to quickly find a particular tree view node in the hierarchy.</para></remarks>
      public IEnumerable<AutoSequenceTreeViewNode> MakeAFlatList()
      {
        return MakeAFlatList(this);
      }

      #endregion

      #region Constructors

      internal AutoSequenceTreeViewNodeList(FolderAutoSequenceTreeViewNode parent)
      {
        this.parent = parent;
        this.list = new List<AutoSequenceTreeViewNode>();
      }

      internal AutoSequenceTreeViewNodeList()
        : this(null)
      {
      }

      #endregion
    }

    #endregion

    #region Fields

    private AutoSequenceTreeViewNodeList ownerList;

    #endregion

    #region Internal Methods

    /// <summary>Creates a node out of the provided <paramref name="item"/> instance.</summary>
    /// <returns>Returns a new node.</returns>
    internal static AutoSequenceTreeViewNode From(IciAutoSequenceTreeViewNode item, params object[] parameters)
    {
      if (item.IsShortcut)
        return item.Create(delegate { return new ShortcutAutoSequenceTreeViewNode(); });

      if (item.Type == FolderAutoSequenceTreeViewNode.TYPE_NAME)
        return item.Create(delegate { return new FolderAutoSequenceTreeViewNode(); });

      return item.Create(delegate { return new ValueAutoSequenceTreeViewNode(); }, parameters);
    }

    #endregion

    #region Internal Properties

    /// <summary>Get the type of the node.</summary>
    internal abstract string Type { get; }

    #endregion

    #region Public Properties

    /// <summary>Converts the value of a ICI array name property in <see cref="IciAutoSequenceTreeViewNode"/> into a string.</summary>
    /// <summary>Gets the the name of the node as displayed in the tree view hierarchy.</summary>
    public abstract string Name { get; internal set; }

    /// <summary>Converts the value of a ICI array parent ID property in <see cref="IciAutoSequenceTreeViewNode"/> into a string.</summary>
    [Map(ValueConverter = typeof(NodeToIciNodeParentIdConverter))]
    public FolderAutoSequenceTreeViewNode Parent 
    { 
      get  { return this.ownerList == null ? null : this.ownerList.Parent; } 
      internal  set 
      {
        var parent = this.ownerList == null ? null : this.ownerList.Parent;

        if (parent == value)
          return;

        if (value == null)
        {
          this.ownerList.Remove(this);
          return;
        }

        value.GetChildren().Add(this);
      }
    }

    /// <summary>Converts the value of a ICI array unique ID property in <see cref="IciAutoSequenceTreeViewNode"/> into a string.</summary>
    /// <remarks><para>The unique ID is automatically generated.</para></remarks>
    public string Id { get; internal set; }

    #endregion

    #region Constructors

    internal AutoSequenceTreeViewNode(string guid)
    {
      this.Id = guid;
      this.ownerList = null;
    }

    internal AutoSequenceTreeViewNode()
        : this(SdkGuid.Create())
    {
    }

    #endregion
  }
}
