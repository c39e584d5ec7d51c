/*
 * One-way converter that returns the IciAutoSequenceHeader produced by ToObject on any value
 * implementing IObjectInitializer<IciAutoSequenceHeader>, and refuses reverse conversion.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.AutoSequences;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="AutoSequenceHeader"/> to an <see cref="IciAutoSequenceHeader"/>.
  /// </summary>
  internal class AutoSequenceHeaderToIciConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override bool SupportsTwoWayConversion => false;

    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // The match is on the interface rather than the concrete class; null or other types return
      // null.
      if (value is not IObjectInitializer<IciAutoSequenceHeader> header)
        return null;

      return header.ToObject();
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // SupportsTwoWayConversion is false, so this always throws.
      throw new NotSupportedException();
    }
  }
}
