using System;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// .NET library general configuration.
    /// </summary>
    public class Configuration
    {
        static LanguageInfo defaultLanguage;

        [Obsolete]
        static IInfoRepository DataDisplayInfos { get { return InfoRepository.Default; } }

        static IInfoRepositoryAsync DataDisplayInfosAsync { get { return InfoRepositoryAsync.Default; } }

        /// <summary>
        /// Default language.
        /// </summary>
        /// <remarks>Calling this property getter when reference to the default language is not set will return the first
        /// non-obsolete language from DDR.
        /// </remarks>
        /// <exception cref="ArgumentNullException">Thrown when setting DefaultLanguage property to the NULL reference.</exception>
        /// <exception cref="ArgumentException">Thrown when setting DefaultLanuage property to an obsolete language.</exception>
        public static LanguageInfo DefaultLanguage
        {
            get
            {
                return defaultLanguage ?? (defaultLanguage = DataDisplayInfos.LanguageInfoList.FirstOrDefault(a => a.Id >= 0 && !a.IsObsolete));
            }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (value.IsObsolete) throw new ArgumentException("Language " + value.Code + " is obsolete.");
                defaultLanguage = value;
            }
        }

        /// <summary>
        /// Async version of a DefaultLanguage property getter.
        /// <seealso cref="DefaultLanguage"/>
        /// </summary>
        /// <returns>An object representing an asynchronous operation.</returns>
        public static async Task<LanguageInfo> GetDefaultLanguageAsync()
        {
            return defaultLanguage ?? (defaultLanguage = (await DataDisplayInfosAsync.GetAllLanguageInfos()).FirstOrDefault(a => a.Id >= 0 && !a.IsObsolete));
        }

        /// <summary>
        /// Method version of a DefaultLanguage property setter.
        /// <seealso cref="DefaultLanguage"/>
        /// </summary>
        public static void SetDefaultLanguage(LanguageInfo language)
        {
            if (language == null) throw new ArgumentNullException(nameof(language));
            if (language.IsObsolete) throw new ArgumentException("Language " + language.Code + " is obsolete.");
            defaultLanguage = language;
        }
    }
}
