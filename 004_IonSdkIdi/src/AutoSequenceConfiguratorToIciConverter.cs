namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Ici.Data.Configurator;
  using Ion.Tools.Common.Mapper;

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
      if (value is not Initializer.IObjectInitializer<IciConfigurator> init)
        return null;

      return init.ToObject();
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      throw new NotSupportedException();
    }
  }
}
