using Ion.Sdk.Ddr;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Standard.Helpers
{
    internal static class DdrLanguageDecoder
    {
        /// <summary>
        /// Every branch uses Single, so LanguageInfoList must hold exactly one entry for each name
        /// used here, including "English" for the fallback. A missing or duplicated name throws
        /// InvalidOperationException instead of falling back.
        /// </summary>
        internal static LanguageInfo DecodeLanguage(string instrumentLanguage)
        {
            // Matching is exact and case-sensitive, so "English" or " ENGLISH" reach the default.
            // A null name also reaches the default and yields English.
            switch (instrumentLanguage)
            {
                case "ENGLISH":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "English");
                case "SLOVENSKO":
                case "SLOVENSKY":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Slovak");
                case "SLOVENŠČINA":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Slovenian");
                case "DEUTSCH":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Deutsch");

                case "ESPANOL":
                case "ESPAŃOL":
                // The question mark is matched literally, so a name whose non-ASCII letter arrived
                // as '?' still resolves.
                case "ESPA?OL":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Spanish");

                case "PORTUGUS":
                case "PORTUGUĘS":
                case "PORTUGU?S":
                case "PORTUGUESE":
                case "PORTUGAL":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Portuguese");

                case "FRANCAIS":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "French");
                case "DANSK":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Danish");
                case "NORSK":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Norwegian");
                case "SVENSKA":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Swedish");
                case "HUNGARIAN":
                case "MAGYAR":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Hungarian");
                case "NEDERLANDS":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Dutch");
                case "SUOMI":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Finnish");
                case "POLSKI":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Polish");

                case "ITALIANO":
                case "ITALIAN":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Italian");

                case "ČESKY":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Czech");

                // These labels are compared character for character as written, so re-encoding
                // this source file changes which instrument names they accept.
                case "úéřáň":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Hebrew");

                case "ĐÓŃŃĘČÉ":
                case "РУССКИЙ":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Russian");

                case "ĹËËÇÍÉĘÁ":
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "Lithuanian");

                // Any unrecognised name yields English rather than an error.
                default:
                    return DataDisplayInfos.LanguageInfoList.Single(c => c.Name == "English");
            }
        }
    }
}
