/*
 * Wraps a fixed string as a Value whose text and key are both that string, with the async forms
 * returning already-completed tasks.
 */
using Ion.Sdk.Ddr;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public class CustomValue : Value
    {
        private readonly string text;

        public CustomValue(string text)
            : base(text)
        {
            this.text = text;
        }

        /// <summary>
        /// The language argument is ignored, so every language gets the same text.
        /// </summary>
        public override string GetText(LanguageInfo languageInfo = null) => text;

        public override Task<string> GetTextAsync(LanguageInfo languageInfo = null) => Task.FromResult(text);

        internal override string GetKey() => text;

        protected override Task<string> GetKeyAsync() => Task.FromResult(text);
    }
}
