/*
 * Two-way converter: Convert wraps an IciConfigurator in a new Configurator filled through
 * IObjectInitializer.From, and ConvertBack rebuilds the IciConfigurator through ToObject.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.Configurator;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="IciConfigurator"/> to an <see cref="Configurator"/>.
  /// </summary>
  internal class IciToAutoSequenceConfiguratorConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // A fresh Configurator is created on every call, so the result is never null.
      IObjectInitializer<IciConfigurator> init = new Configurator();
      // The mapper parameters are forwarded to From; any non-IciConfigurator input leaves the
      // Configurator in its default state.
      if (value is IciConfigurator config)
        init.From(config, parameters);

      return init;
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      // Anything that is not an IObjectInitializer<IciConfigurator> maps back to null.
      if (value is not IObjectInitializer<IciConfigurator> init)
        return null;

      return init.ToObject();
    }
  }
}
