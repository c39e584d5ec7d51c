/*
 * Resolves a Guid string to a User in the Workspace passed among the mapper parameters, and maps a
 * User back to its Guid.
 */
namespace Ion.Sdk.Idi
{
  using System;
  using Ion.Sdk.Framework.Mapper;
  using System.Linq;

  /// <summary>
  /// Converters a <see cref="string"/> to an <see cref="User"/>.
  /// </summary>
  internal sealed class StringToUserConverter: ValueConverter
  {
    /// <inheritdoc/>
    public override object Convert(object value, Type type, params object[] parameters)
    {
      // The first Workspace among the parameters is used; without one the result is null.
      var workspace = parameters.OfType<Workspace>().FirstOrDefault();
      if (ReferenceEquals(workspace, null))
        return null;

      // The match is exact string equality on Guid, and an unknown Guid gives null; a null value
      // throws only when Users is non-empty.
      return workspace.Users.FirstOrDefault(d => d.Guid == value.ToString());
    }

    /// <inheritdoc/>
    public override object ConvertBack(object value)
    {
      if (value is User user)
        return user.Guid;

      // Non-User values, including null, map back to an empty string.
      return string.Empty;
    }
  }
}
