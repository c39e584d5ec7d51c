/*
 * Resolves a Guid string to an Instrument in the Workspace passed among the mapper parameters, and
 * maps an Instrument back to its Guid.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using System.Linq;
  using Ion.Sdk.Framework.Mapper;

  /// <summary>
  /// Converters a <see cref="string"/> to an <see cref="Instrument"/>.
  /// </summary>
  internal sealed class StringToInstrumentConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // The first Workspace found among the parameters is the only lookup source.
      var workspace = parameters.OfType<Workspace>().FirstOrDefault();
      // Without a Workspace no lookup is possible, so the result is null.
      if (ReferenceEquals(workspace, null))
        return null;

      // The match is exact string equality on Guid, and an unknown Guid yields null; ToString runs
      // once per instrument, so a null value throws only if the workspace has instruments.
      return workspace.Instruments.FirstOrDefault(d => d.Guid == value.ToString());
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      if (value is Instrument instrument)
        return instrument.Guid;

      // Non-Instrument values, including null, map back to an empty string.
      return string.Empty;
    }
  }
}
