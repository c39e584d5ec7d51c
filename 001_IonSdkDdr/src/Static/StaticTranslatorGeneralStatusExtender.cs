using Ion.Sdk.Ddr.Models.CommonModels;

namespace Ion.Sdk.Ddr.Static
{
    /// <summary>
    /// StaticTranslator Extender
    /// </summary>
    public static class StaticTranslatorGeneralStatusExtender
    {
        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="langInfo">The language information.</param>
        /// <returns></returns>
        public static string GetText(this GeneralStatus status, LanguageInfo langInfo)
        {
            // Arguments are passed on in swapped order to match the static method.
            return StaticTranslator.GetTextGeneralStatus(langInfo, status);
        }
    }
}
