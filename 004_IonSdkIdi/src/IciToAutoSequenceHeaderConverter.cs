/*
 * Two-way converter: Convert fills a new AutoSequenceHeader from an IciAutoSequenceHeader through
 * IObjectInitializer.From, and ConvertBack rebuilds the IciAutoSequenceHeader through ToObject.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.AutoSequences;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="IciAutoSequenceHeader"/> to an <see cref="AutoSequenceHeader"/>.
  /// </summary>
  internal class IciToAutoSequenceHeaderConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // A new header is built on every call, so Convert never returns null.
      IObjectInitializer<IciAutoSequenceHeader> init = new AutoSequenceHeader();
      // The mapper parameters are forwarded; other input types leave the header at its defaults.
      if (value is IciAutoSequenceHeader header)
        init.From(header, parameters);

      return init;
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // Values not implementing IObjectInitializer<IciAutoSequenceHeader> map back to null.
      if (value is not IObjectInitializer<IciAutoSequenceHeader> init)
        return null;

      return init.ToObject();
    }
  }
}
