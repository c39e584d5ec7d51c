/*
 * One-way converter that turns an AutoSequenceTreeView into an IciAutoSequenceTreeView through the
 * tree's generic ToObject call, and refuses reverse conversion.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.AutoSequences;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="AutoSequenceTreeView"/> to an <see cref="IciAutoSequenceTreeView"/>.
  /// </summary>
  internal class AutoSequenceTreeViewToIciConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override bool SupportsTwoWayConversion => false;

    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // Only an AutoSequenceTreeView instance is accepted; null or any other type returns null.
      if (value is not AutoSequenceTreeView tree)
        return null;

      return tree.ToObject<IciAutoSequenceTreeView>();
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // Matches SupportsTwoWayConversion being false.
      throw new NotSupportedException();
    }
  }
}
