/*
 * One-way converter that returns the IciConfigurator produced by ToObject on any value
 * implementing IObjectInitializer<IciConfigurator>, and refuses reverse conversion.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.Configurator;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="Configurator"/> to an <see cref="IciConfigurator"/>.
  /// </summary>
  internal class AutoSequenceConfiguratorToIciConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override bool SupportsTwoWayConversion => false;

    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // Null or any other type yields null instead of throwing.
      if (value is not IObjectInitializer<IciConfigurator> init)
        return null;

      return init.ToObject();
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // SupportsTwoWayConversion is false, so reverse mapping always throws.
      throw new NotSupportedException();
    }
  }
}
