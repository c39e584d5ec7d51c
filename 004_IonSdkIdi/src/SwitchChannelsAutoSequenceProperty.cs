/*
 * Names the switch-channels property kind and exposes its string value as Channels.
 */
namespace Ion.Sdk.Idi
{
    public class SwitchChannelsAutoSequenceProperty : StringAutoSequenceProperty
    {
        /// <summary>
        /// Used exactly as written, without the LowerCamelCase step the other kinds apply.
        /// </summary>
        internal const string TYPE_NAME = "SwitchChannels";

        public string Channels {
            get {
                return Value;
            }
            internal set {
                Value = value;
            }
        }

        protected override string GetTypeName()
        {
            return TYPE_NAME;
        }
    }
}
