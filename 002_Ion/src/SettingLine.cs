/*
 * Holds one parsed setting line as a primary token, an optional alternate token, an optional
 * detail and an optional quoted trailer, all fixed at construction. Parse builds an instance from
 * raw text in three steps: it pulls quoted text out through SplitQuoted, takes a parenthesised
 * detail through the class regex, and splits the rest on spaces. Compose rebuilds text from the
 * primary token, alternate and detail only.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Ion.Sdk.Ici;

internal class SettingLine
{
  #region Private Fields

  /// <summary>
  /// Group 1 is the text before the last " (" that still has a ")" after it, group 2 is the text
  /// inside the parentheses, and group 3 is whatever follows; group 3 is never read.
  /// </summary>
  private static readonly Regex regex = new Regex( "(.+) \\((.+)\\)(.*)", RegexOptions.Compiled );

  [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
  private readonly string mPrimary;

  [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
  private readonly string mAlternate;

  [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
  private readonly string mDetail;

  [System.Diagnostics.DebuggerBrowsable( System.Diagnostics.DebuggerBrowsableState.Never )]
  private readonly string mTrailer;

  #endregion Private Fields

  #region Public Properties

  public string Primary
  {
    get
    {
      return this.mPrimary;
    }
  }

  public string Alternate
  {
    get
    {
      return this.mAlternate;
    }
  }

  public string Detail
  {
    get
    {
      return this.mDetail;
    }
  }

  public string Trailer
  {
    get
    {
      return this.mTrailer;
    }
  }

  #endregion Public Properties

  #region Public Methods

  public string Compose()
  {
    var result = new StringBuilder();
    result.Append( this.Primary );
    if ( string.IsNullOrEmpty( this.Alternate ) == false )
    {
      // The alternate and the detail are each preceded by text from ResourceTextDecoder and are
      // skipped when null or empty; the trailer is never written.
      result.Append( ResourceTextDecoder.DecodeText( "", 59305 ) );
      result.Append( this.Alternate );
    }
    if ( string.IsNullOrEmpty( this.Detail ) == false )
    {
      result.Append( ResourceTextDecoder.DecodeText( "", 58764 ) );
      result.Append( this.Detail );
    }
    return result.ToString();
  }

  public override string ToString()
  {
    return this.Compose();
  }

  #endregion Public Methods

  public SettingLine( string primary, string alternate, string detail, string trailer = null )
  {
    this.mPrimary = primary;
    this.mAlternate = alternate;
    this.mDetail = detail;
    this.mTrailer = trailer;
  }

  public SettingLine( string primary )
    : this( primary, null, null, null )
  {

  }

  public SettingLine( string primary, string detail )
    : this( primary, null, detail, null )
  {

  }

  private static bool StartsWithKnownPrefix( string line )
  {
    var prefixes = new string[] { ResourceTextDecoder.DecodeText( "", 61101 ), ResourceTextDecoder.DecodeText( "", 62855 ) };
    return prefixes.Any( prefix => line.StartsWith( prefix ) );
  }

  private static string SplitQuoted( string text, out string quoted )
  {
    var outside = new StringBuilder();
    var inQuotes = false;
    var inside = new StringBuilder();
    // When the text starts with either decoder-supplied prefix, quote characters count as ordinary
    // text and nothing is extracted.
    var verbatim = StartsWithKnownPrefix( text );
    for ( int i = 0; i < text.Length; i++ )
    {
      char current = text[i];
      if ( current == '"' && verbatim == false )
      {
        // The quote characters themselves are dropped, and several quoted runs are joined into one
        // quoted string.
        inQuotes = !inQuotes;
      }
      else if ( inQuotes )
      {
        inside.Append( current );
      }
      else
      {
        outside.Append( current );
      }
    }
    quoted = inside.ToString();
    return outside.ToString();
  }

  public static SettingLine Parse( string line )
  {
    string primary = null;
    string alternate = null;
    string detail = null;
    string trailer = null;
    List<string> parts = new List<string>();
    var process = true;

    // For STREAM 5 (abc) "note", the quoted run becomes the trailer note, the regex gives the
    // detail abc, and the remainder splits into the primary STREAM and the alternate 5.
    string t_ReasonStripped = SplitQuoted( line.Trim(), out trailer ).Trim();

    if ( SettingLine.regex.IsMatch( t_ReasonStripped ) == true )
    {
      var t_Tokens = SettingLine.regex.Match( t_ReasonStripped );
      parts.Add( t_Tokens.Groups[1].Value );
      if ( string.IsNullOrWhiteSpace( t_Tokens.Groups[2].Value ) == false )
      {
        parts.Add( t_Tokens.Groups[2].Value.Trim() );
      }
    }

    if ( parts.Count == 2 )
    {
      detail = StringExtensions.Decode( parts[1].Trim() );
      t_ReasonStripped = parts[0].Trim();
    }
    parts.Clear();

    // Splitting keeps empty entries, so a doubled space adds a part; three or more parts make
    // Parse return null instead of throwing.
    parts.AddRange( t_ReasonStripped.Trim().Split( new string[] { " " }, StringSplitOptions.None ) );

    if ( parts.Count > 2 )
    {
      process = false;
    }
    if ( process == false )
    {
      return null;
    }

    if ( parts.Count == 2 )
    {
      primary = parts[0].Trim();
      alternate = parts[1].Trim();
    }
    else
    {
      primary = parts[0].Trim();
    }
    return new SettingLine( primary, alternate, detail, trailer );
  }
}
