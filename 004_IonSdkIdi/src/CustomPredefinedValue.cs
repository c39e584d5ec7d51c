using Ion.Sdk.Ddr;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
	/// <summary>
	/// Class to wrap a predefined value with a custom text.
	/// This class is used to wrap the predefined values that are defined in the data display files.
	/// </summary>
	internal class CustomPredefinedValue : PredefinedValue
    {
        private string text;

        /// <summary>
        /// Constructor. Use this one when the predefined value is not in the data display files.
        /// </summary>
        /// <param name="text">The text to display.</param>
        public CustomPredefinedValue(string text) : base(text)
        {
            // Without Info, this text serves both as the display text and as the key, so it should
            // be unique among the values.
            this.text = text;
        }

        /// <summary>
        /// Constructor. Use this one when the predefined value is in the data display files.
        /// </summary>
        /// <param name="info">The value information from the data display file.</param>
        /// <param name="text">The text to use when no information is available.</param>
        private CustomPredefinedValue(IParameterValueInfo info, string text) : base(info)
        {
            this.text = text;
        }

        /// <summary>
        /// Gets the text of the predefined value, or the text defined in the data display file.
        /// </summary>
        /// <param name="language">Optional. The desired language, or <c>null</c> to use the current language.
        /// If the desired language cannot be returned, the next matching language is used.</param>
        /// <returns>The text of the predefined value.</returns>
        public override string GetText(LanguageInfo? language = null)
        {
            // A text from the data display file wins; the constructor text is used only when there
            // is no Info or the file returns null for the language.
            return this.Info != null ? base.GetText(language) ?? this.text : this.text;
        }

        /// <summary>
        /// Asynchronously gets the text for this predefined value. If a text is defined in the data display file, this text is returned.
        /// Otherwise the text defined in the constructor is returned, since there is nothing to translate that does not exist in data display files.
        /// </summary>
        /// <param name="languageInfo">The language to get the text in, or null to use the current language.</param>
        /// <returns>
        /// A task representing the asynchronous operation, with a result of the text corresponding to this predefined value in the requested language.
        /// If no suitable text can be found, <c>null</c> is returned.
        /// </returns>
        public async override Task<string> GetTextAsync(LanguageInfo? languageInfo = null)
        {
	        // The language is resolved here because Info.GetTextAsync receives a concrete
	        // language; null means the configured default language.
	        LanguageInfo resolvedLanguageInfo = languageInfo ?? (await Configuration.GetDefaultLanguageAsync());
	        string result;

            if (this.Info is not  null)
            {
	            // Unlike GetText, a null result from the file is returned as is and does not fall
	            // back to the constructor text.
	            result = await this.Info.GetTextAsync(resolvedLanguageInfo);
            }
            else
            {
	            result = this.text;
            }

            return result;
        }

        /// <summary>
        /// Gets a key string representing this predefined value. If this predefined value is from a data display file, the
        /// keystring from that file is used. Otherwise the text defined in the constructor is returned, since this text should be
        /// unique.
        /// </summary>
        /// <returns>A key string representing this predefined value.</returns>
        internal override string GetKey()
        {
            // The key comes from the first language in DataDisplayInfos.LanguageInfoList, so it
            // does not change with the current display language; with no languages, null is passed
            // to GetKeystring.
            return this.Info == null ? this.text : this.Info.GetKeystring(DataDisplayInfos.LanguageInfoList.FirstOrDefault());
        }

		/// <summary>
		/// Asynchronously gets a key string representing this predefined value.
		/// </summary>
		/// <returns>
		/// A task representing the asynchronous operation, with a result of the keystring for this predefined value in the first language definition in the current data display file. 
		/// If the value doesn't exist in the data display file, the value from the constructor is returned.
		/// </returns>
		protected async override Task<string> GetKeyAsync()
        {
	        if (Info is null)
	        {
		        return text;
	        }

	        // Info is copied to a local so the value checked for null above is the one used after
	        // the awaits below.
	        IParameterValueInfo info = Info;
	        IEnumerable<LanguageInfo> allLanguageInfos = await DataDisplayInfosAsync.GetAllLanguageInfos();
	        // As in GetKey, only the first language from the data display files supplies the
	        // keystring; the result may be null.
	        string? value = await info.GetKeystringAsync(allLanguageInfos.FirstOrDefault());

	        return value;
        }

        public static CustomPredefinedValue Create(IParameterValueInfo info, string text)
        {
	        return new CustomPredefinedValue(info, text);
        }

        public static async Task<CustomPredefinedValue> CreateAsync(IParameterValueInfo? info, string text)
        {
	        // Info may be null here, in which case the fallback text serves as both display text
	        // and key.
	        CustomPredefinedValue customPredefinedValue = new CustomPredefinedValue(info, text);
	        // The instance is returned only after InitializeAsync has completed.
	        await customPredefinedValue.InitializeAsync();
	        return customPredefinedValue;
        }
    }
}
