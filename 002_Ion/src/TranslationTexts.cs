/// <summary>
/// Holds a text's original and translated forms plus unit text, each defaulting to empty.
/// </summary>
internal class TranslationTexts
{
    public string OriginalText { get; set; } = string.Empty;

    public string TranslatedText { get; set; } = string.Empty;

    public string UnitText { get; set; } = string.Empty;
}
