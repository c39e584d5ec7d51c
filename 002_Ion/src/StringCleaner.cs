using System;

/// <summary>
/// Removes unwanted fragments from a string.
/// </summary>
static class StringCleaner
{
    public static string StripFragments(this string text)
    {
        string cleaned = text.Replace(ResourceTextDecoder.DecodeText("", 62065), "").Replace(ResourceTextDecoder.DecodeText("", 57605), "");
        return cleaned;
    }
}
