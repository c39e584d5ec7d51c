namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Framework.Mapper;
  using System.Linq;

  /// <summary>
  /// Converters a <see cref="string"/> to a <see cref="IValueContainer"/>.
  /// </summary>
  internal sealed class StringToValueConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      if (value is not string s)
        return null;

      // look up a predefined value with the key, otherwise create a custom value.
      var container = parameters.OfType<IValueContainer>().FirstOrDefault();
      var v = container is null ? null : container.PredefinedValues.FirstOrDefault(d => d.GetKey() == s);
      if (v is not null)
        return v;

      return new CustomValue(s);
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      if (value is Value v)
        return v.GetKey();

      return null;
    }
  }
}
