namespace Ion.Sdk.Ici.Parsers
{
    public static partial class DateTimeParser
    {
        // The decorations StripDecorations removes, as its comment names them.
        const string PS_DATETIME_PREFIX_STR = "[DateTime]::";
        const string SINGLE_QUOTE_STR = "'";
        const string AMBIGUOUS_QUOTE_STR = "\"";
        const string HTML_SINGLE_QUOTE_STR = "&#39;";
        const string HTML_DOUBLE_QUOTE_STR = "&quot;";
    }
}
