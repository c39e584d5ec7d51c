using System;
using System.Collections.Generic;

/// <summary>
/// Splits a string into its non empty entries.
/// </summary>
static class StringSplitExtensions
{
    /// <summary>
    /// Splits the text on the separators and trims the line feeds from the end of each entry.
    /// </summary>
    public static List<string> SplitEntries(this string text, string[] separators)
    {
        string[] parts = text.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        List<string> entries = new List<string>(parts.Length);
        foreach (string part in parts)
        {
            entries.Add(part.TrimEnd('\n').TrimEnd('\n'));
        }
        return entries;
    }
}
