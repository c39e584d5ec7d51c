/*
 * Replaces each four-hex-digit escape such as u0041 or #u0041 with its character, so "u0041"
 * becomes "A".
 */
using System;
using System.Text.RegularExpressions;

namespace Ion.Sdk.Ici
{
  public static class StringExtensions
  {
    public static string Decode(this string str)
    {
      int asciiVal = 0;

      var matcher = new System.Text.RegularExpressions.Regex(@"#?u[0-9A-Fa-f]{4}");
      System.Text.RegularExpressions.Match match;

      while ((match = matcher.Match(str)).Success)
      {
        asciiVal = System.Convert.ToInt32(match.Value.Substring(match.Value.Length - 4), 16);
        // Replace swaps every copy of the match at once, and the loop rescans until no match
        // remains.
        str = str.Replace(match.Value, ((char)asciiVal).ToString());
      }
      return str;
    }
  }
}
