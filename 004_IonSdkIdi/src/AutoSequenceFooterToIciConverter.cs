/*
 * One-way converter that turns an AutoSequenceFooter into an IciAutoSequenceFooter through the
 * footer's generic ToObject call, and refuses reverse conversion.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.AutoSequences;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="AutoSequenceFooter"/> to an <see cref="IciAutoSequenceFooter"/>.
  /// </summary>
  internal class AutoSequenceFooterToIciConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override bool SupportsTwoWayConversion => false;

    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // Only an AutoSequenceFooter instance is accepted; null or any other type returns null.
      if (value is not AutoSequenceFooter footer)
        return null;

      return footer.ToObject<IciAutoSequenceFooter>();
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // Matches SupportsTwoWayConversion being false.
      throw new NotSupportedException();
    }
  }
}
