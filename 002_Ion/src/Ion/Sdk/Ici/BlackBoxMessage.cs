/*
 * Three internal message kinds built on BlackBoxMessage, each passing an id to the base
 * constructor; the notification and ask kinds add nothing beyond their type.
 */
namespace Ion.Sdk.Ici
{
    internal class BlackBoxNotificationMessage : BlackBoxMessage
    {
        internal BlackBoxNotificationMessage(string id, string contentId) : base(id, contentId)
        {
        }
    }

    internal class BlackBoxAskMessage : BlackBoxMessage
    {
        internal BlackBoxAskMessage(string id, string contentId) : base(id, contentId)
        {
        }
    }

    internal class BlackBoxCustomMessage : BlackBoxMessage
    {
        public string Text { get; }

        /// <summary>
        /// Passes an empty content id and carries free text instead; a null text becomes empty.
        /// </summary>
        internal BlackBoxCustomMessage(string id, string text) : base(id, string.Empty)
        {
            // Replaces the inherited Name with fixed text from ResourceTextDecoder.
            Name = ResourceTextDecoder.DecodeText("麟儛", 61939);
            Text = text ?? string.Empty;
        }
    }
}
