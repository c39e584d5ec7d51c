/*
 * Keeps a boolean mirror of the text stored by TextProperty and syncs the two both ways. Writes
 * through Value go out as text via SetText, which suppresses the OnTextSet callback so the text is
 * not parsed back. Text written from outside is parsed by OnTextSet into the boolean field. When
 * Reset assigns the default text, OnTextSet runs and the field returns to DefaultValue.
 */
using System;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A boolean property.
    /// </summary>
    public abstract class BooleanProperty : TextProperty
    {
        private bool value;

        /// <summary>
        /// The default value as a boolean.
        /// </summary>
        protected readonly bool DefaultValue;

        /// <summary>
        /// The text representing a <c>true</c> value.
        /// </summary>
        protected const string TrueText = "true";

        /// <summary>
        /// The text representing a <c>false</c> value.
        /// </summary>
        protected const string FalseText = "false";

        /// <nodoc/>
        protected bool Value
        {
            get { return value; }
            set
            {
                // An unchanged value returns early, so the text is left as it is and an unset
                // property stays unset.
                if (Value == value)
                {
                    return;
                }

                this.value = value;
                // bool.ToString yields "True" or "False". These still match TrueText and FalseText
                // because parsing ignores case.
                SetText(value.ToString());
            }
        }

        /// <inheritdoc/>
        protected override string GetDefaultText()
        {
            return DefaultValue.ToString();
        }

        /// <nodoc/>
        protected override void OnTextSet(string text)
        {
            // Matching is case-insensitive, so "TRUE", "True" and "true" all give true.
            if (string.Compare(text, TrueText, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                value = true;
            }
            else if (string.Compare(text, FalseText, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                value = false;
            }
            else if (string.IsNullOrEmpty(text))
            {
                // Null or empty text counts as unset, so the value falls back to DefaultValue.
                value = DefaultValue;
            }
            else
            {
                // Any other text, such as "yes" or "1", is rejected and leaves the stored value
                // unchanged.
                throw new ArgumentException($"Invalid text {text} for a boolean property");
            }
        }

        /// <summary>
        /// DefaultValue stays false when this constructor is used on its own.
        /// </summary>
        internal BooleanProperty()
        {
        }

        internal BooleanProperty(bool defaultValue)
            : this()
        {
            DefaultValue = defaultValue;
            value = defaultValue;
        }
    }
}
