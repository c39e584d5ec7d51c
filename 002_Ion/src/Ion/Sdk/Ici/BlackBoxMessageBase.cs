using System;
using System.Linq;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// A message the instrument shows during a black-box session ("MSG id;KIND contentId (text)").
    /// It is answered with <see cref="BlackBoxCommand.Message"/> under the same id.
    /// </summary>
    public abstract class BlackBoxMessage
    {
        public string Id { get; }

        /// <summary>
        /// The number of the instrument's text for this message.
        /// </summary>
        public string ContentId { get; }

        /// <summary>
        /// The text sent along with the message, if any.
        /// </summary>
        public string Name { get; internal set; }

        internal BlackBoxMessage(string id, string contentId)
        {
            Id = id;
            ContentId = contentId;
        }

        /// <summary>
        /// Reads a MSG response; null for a kind that is not known.
        /// </summary>
        internal static BlackBoxMessage Parse(BlackBoxCommand command)
        {
            SettingLine kind = command.Parameters.Skip(1).FirstOrDefault();
            if (kind == null)
                return null;

            BlackBoxMessage message;
            switch (kind.Primary.ToUpperInvariant())
            {
                case "NOTIFICATION":
                    message = new BlackBoxNotificationMessage(command.Id, kind.Alternate);
                    break;
                case "ASK":
                    message = new BlackBoxAskMessage(command.Id, kind.Alternate);
                    break;
                case "CUSTOM":
                    return new BlackBoxCustomMessage(command.Id, kind.Detail);
                case "KEYBOARD":
                    SettingLine type = command.Parameters.FirstOrDefault(p => p.Primary == "TEXT_TYPE");
                    message = new BlackBoxKeyboardMessage(command.Id, kind.Alternate,
                        type == null ? BlackBoxMessageTextTypes.Alphanumeric : (BlackBoxMessageTextTypes)Enum.Parse(typeof(BlackBoxMessageTextTypes), type.Alternate, true));
                    break;
                default:
                    return null;
            }

            message.Name = kind.Detail;
            return message;
        }
    }

    /// <summary>
    /// A message that asks for a text, answered with the text entered.
    /// </summary>
    internal class BlackBoxKeyboardMessage : BlackBoxMessage
    {
        public BlackBoxMessageTextTypes TextType { get; }

        internal BlackBoxKeyboardMessage(string id, string contentId, BlackBoxMessageTextTypes textType) : base(id, contentId)
        {
            TextType = textType;
        }
    }
}
