using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Base class for properties modeled as texts.
    /// </summary>
    /// <remarks>
    /// For subclass usage, see <see cref="BooleanProperty"/>.
    /// </remarks>
    public abstract class TextProperty : ITextProperty
    {
        [Map(Source = "Value")]
        private string text;
        private bool isSetTextCall;

        /// <summary>
        /// Gets the default text for when <see cref="Text"/> is unset.
        /// </summary>
        protected abstract string GetDefaultText();

        string ITextProperty.Text
        {
            get { return IsValueSet ? text : GetDefaultText(); }
            set
            {
                text = value;
                if (!isSetTextCall)
                {
                    OnTextSet(text);
                }
            }
        }

        bool ITextProperty.IsValueSet
        {
            get { return IsValueSet; }
        }

        /// <inheritdoc cref="ITextProperty.Text"/>
        internal string Text
        {
            get { return ((ITextProperty)this).Text; }
        }

        internal bool IsValueSet
        {
            get { return GetIsValueSet(); }
        }

        internal void Reset()
        {
            ((ITextProperty)this).Text = GetDefaultText();
            text = null;
        }

        /// <summary>
        /// Returns whether this property is set or is using the default value.
        /// </summary>
        protected virtual bool GetIsValueSet()
        {
            return !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Convenience method to properly set the text for subclasses.
        /// </summary>
        protected void SetText(string value)
        {
            isSetTextCall = true;
            try
            {
                ((ITextProperty)this).Text = value;
            }
            finally
            {
                isSetTextCall = false;
            }
        }

        /// <summary>
        /// Called after <see cref="Text"/> has been set other than through <see cref="SetText"/>.
        /// </summary>
        protected virtual void OnTextSet(string text)
        {
        }
    }
}
