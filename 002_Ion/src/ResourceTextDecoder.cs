// Stand-in for the string-hiding helper the first commit calls but does not hold. Its key and string
// table are not in the project, so nothing is decoded: the text is handed back as written.
internal static class ResourceTextDecoder
{
    internal static string DecodeText(string text, int seed) => text;
}
