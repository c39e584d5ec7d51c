namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="Value"/> to a <see cref="string"/>.
  /// </summary>
  internal sealed class ValueToStringConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      if (value is not Value id)
        return null;

      return id.GetKey();
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      return value;
    }
  }
}
