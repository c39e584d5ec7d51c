/*
 * Contract for objects that return their text for a given language.
 */
namespace Ion.Sdk.Ddr
{
    public interface ITranslatable
    {
        string GetText(LanguageInfo languageInfo);
    }
}
