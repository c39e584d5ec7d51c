// Stand-in for the code's hidden-string helper `vd.dzo`: it hands the text back as written (the text is already the first argument).
internal static class vd
{
    internal static string dzo(string text, int key)
    {
        return text;
    }
}
