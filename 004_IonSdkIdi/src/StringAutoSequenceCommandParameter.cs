/*
 * Base for parameters whose value is the text itself. Value reads Text and writes through the
 * ITextProperty.Text member, and the IParameter<string> member forwards to Value. The default text
 * is empty unless the internal constructor supplies one.
 */
namespace Ion.Sdk.Idi
{
    public abstract class StringAutoSequenceCommandParameter : AutoSequenceCommandParameter, IParameter<string>
    {
        public string Value { get => Text; set => ((ITextProperty)this).Text = value; }
        protected override string GetDefaultText()
        {
            return defaultText;
        }
        string IParameter<string>.Value { get => Value; set => Value = value; }
        private readonly string defaultText = string.Empty;
        protected StringAutoSequenceCommandParameter()
        {
        }
        internal StringAutoSequenceCommandParameter(string defaultText)
        {
            this.defaultText = defaultText;
        }
    }
}
