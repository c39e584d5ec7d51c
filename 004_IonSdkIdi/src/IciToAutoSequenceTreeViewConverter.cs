/*
 * Two-way converter: Convert fills a new AutoSequenceTreeView from an IciAutoSequenceTreeView
 * through IObjectInitializer.From, and ConvertBack rebuilds the IciAutoSequenceTreeView with the
 * generic ToObject.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.AutoSequences;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="IciAutoSequenceTreeView"/> to an <see cref="AutoSequenceTreeView"/>.
  /// </summary>
  internal class IciToAutoSequenceTreeViewConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // A new tree view is built on every call, so Convert never returns null.
      IObjectInitializer<IciAutoSequenceTreeView> init = new AutoSequenceTreeView();
      // The mapper parameters are forwarded; other input types leave the tree view at its
      // defaults.
      if (value is IciAutoSequenceTreeView tree)
        init.From(tree, parameters);

      return init;
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // Only an AutoSequenceTreeView converts back; anything else gives null.
      if (value is not AutoSequenceTreeView tree)
        return null;

      return tree.ToObject<IciAutoSequenceTreeView>();
    }
  }
}
