/// <summary>
/// Resolves a named value to a string, with an optional fallback that defaults to null.
/// </summary>
internal interface IValueResolver
{
    string Resolve(string name, string fallback = null);
}
