/*
 * Turns a GeneralStatus into display text for a language, using reserved-word records from
 * DataProvider.Default.
 */
using System;
using System.Linq;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using LanguageInfo = Ion.Sdk.Ddr.Models.CommonModels.LanguageInfo;

namespace Ion.Sdk.Ddr.Static
{
    public static class StaticTranslator
    {
        /// <summary>
        /// Gets the text general status.
        /// </summary>
        /// <param name="langInfo">The language information.</param>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        public static string GetTextGeneralStatus(LanguageInfo langInfo, GeneralStatus status)
        {
            // A null language or Id -1 gives the enum name. Otherwise the Caption comes from the
            // reserved word of that language whose Name ordinally equals the status name. Single
            // throws if there is no such word or more than one.
            return (langInfo == null || langInfo?.Id == -1)
                ? status.ToString()
                : DataProvider
                    .Default.GetList<ReservedWordInfo>().Where(a => a.LangId == langInfo.Id).ToList()
                    .Single(a => string.CompareOrdinal(a.Name, status.ToString()) == 0).Caption;
        }
    }
}
