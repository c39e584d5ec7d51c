/// <summary>
/// Instrument language names (info property 6) that StandardInstrumentCommands maps to a code page; they stand in the
/// rows where Mi3102Tools' language table has the same code pages.
/// </summary>
internal static class EncodingName
{
    public const string ansi_1252 = "ENGLISH";
    public const string win_1250 = "SLOVENSKO";
}
