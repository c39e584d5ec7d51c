/*
 * Two-way converter: Convert fills a new AutoSequenceFooter from an IciAutoSequenceFooter through
 * From, and ConvertBack turns the footer back with ToObject.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.AutoSequences;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="IciAutoSequenceFooter"/> to an <see cref="AutoSequenceFooter"/>.
  /// </summary>
  internal class IciToAutoSequenceFooterConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // A new footer is built on every call, so Convert never returns null.
      IObjectInitializer<IciAutoSequenceFooter> init = new AutoSequenceFooter();
      // The mapper parameters are forwarded; other input types leave the footer at its defaults.
      if (value is IciAutoSequenceFooter footer)
        init.From(footer, parameters);

      return init;
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // The as cast means a value of another type reaches ToObject as null.
      return (value as AutoSequenceFooter).ToObject<IciAutoSequenceFooter>();
    }
  }
}
