namespace Ion.Sdk.Idi
{
    using System.Linq;
    using System.Threading.Tasks;

    using Ion.Sdk.Ddr;

    /// <summary>
    ///     This class is internal until we can find another solution to provide text only from outside of SDK.
    /// </summary>
    internal class PredefinedValueOverride : PredefinedValue
    {
        private readonly string text;

        /// <summary>
        /// Without backing info the plain text is both the display text and the key.
        /// </summary>
        public PredefinedValueOverride(string text)
            : base(text)
        {
            // Kept separately because the base only receives the text, and the overrides below
            // need it as a fallback.
            this.text = text;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="PredefinedValueOverride" /> class.
        /// </summary>
        /// <param name="index">
        /// </param>
        /// <param name="text"></param>
        private PredefinedValueOverride(IParameterValueInfo index, string text)
            : base(index)
        {
            this.text = text;
        }

        #region Override

        /// <param name="languageInfo">
        ///     The language info.
        /// </param>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        public override string GetText(LanguageInfo languageInfo = null)
        {
            // A null Info or a null translation both fall back to the stored text; the async form
            // instead returns whatever the base yields when Info exists.
            return this.Info != null ? base.GetText(languageInfo) ?? text : text;
        }

        /// <param name="languageInfo">
        ///     The language info.
        /// </param>
        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        public override async Task<string> GetTextAsync(LanguageInfo languageInfo = null)
        {
            if (Info == null)
            {
                return text;
            }

            return await base.GetTextAsync(languageInfo);
        }

        /// <returns>
        ///     The <see cref="string" />.
        /// </returns>
        internal override string GetKey()
        {
            if (Info == null)
            {
                return text;
            }

            return Info.GetKeystring(DataDisplayInfos.LanguageInfoList.FirstOrDefault());
        }

        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        protected override async Task<string> GetKeyAsync()
        {
            if (Info == null)
            {
                return text;
            }

            // Info is read once into a local so the same object is used after the await.
            var info = Info;
            // The key always comes from the first language returned, or from null when none are,
            // so GetKey and GetKeyAsync agree only if LanguageInfoList and GetAllLanguageInfos
            // list the same language first.
            var languageInfos = await DataDisplayInfosAsync.GetAllLanguageInfos();
            return await
                info.GetKeystringAsync(
                    languageInfos.FirstOrDefault());
        }

        #endregion

        #region Public

        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="text">
        /// </param>
        /// <returns>
        ///     The <see cref="PredefinedValueOverride" />.
        /// </returns>
        public static PredefinedValueOverride Create(IParameterValueInfo index, string text)
        {
            return new PredefinedValueOverride(index, text);
        }

        /// <param name="index">
        ///     The index.
        /// </param>
        /// <param name="text">
        /// </param>
        /// <returns>
        ///     The <see cref="Task" />.
        /// </returns>
        public static async Task<PredefinedValueOverride> CreateAsync(IParameterValueInfo index, string text)
        {
            var value = new PredefinedValueOverride(index, text);
            // Unlike Create, this waits for InitializeAsync before handing out the value.
            await value.InitializeAsync();
            return value;
        }

        #endregion
    }
}
