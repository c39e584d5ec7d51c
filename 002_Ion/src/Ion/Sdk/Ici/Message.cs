/*
 * Defines the BlackBox channel's message kinds. A Question or Keyboard request turns a caller's
 * payload into a button or text response that keeps a link back to its request, and each request
 * supplies caption and text tables keyed by prompt number. Commander holds a key together with a
 * channel and a worker. Error resolves its display text from its error number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ici
{
	public static partial class Channel
	{
		public static partial class BlackBox
		{
			public abstract partial class Message : IMessage
			{
				public partial class Question : Request
				{
					/// <summary>
					/// Accepts only a button that this question lists in AvailableResponses and
					/// wraps it in a ButtonResponse tied to this request. Any other button throws
					/// ArgumentOutOfRangeException.
					/// </summary>
					public override Message.Response CreateResponse(object payload)
					{
						Trace.TraceInformation("BlackBox.Message.Question.CreateResponse ...");
						Trace.TraceInformation("BlackBox.Message.Question.CreateResponse(payload: "
							+ (payload?.ToString() ?? "<null>") + ") ...");
						// This is an unboxing cast, so a null payload, or one that is not this
						// button enum, fails here before the availability check runs.
						var button = (BlackBoxMessageButtons)payload;
						var unsupportedButton = !this.AvailableResponses.Exists(b => b.Equals(button));
						if (unsupportedButton)
							throw new ArgumentOutOfRangeException("payload");
						Trace.TraceInformation("BlackBox.Message.Question.CreateResponse(payload). Done.");
						return new ButtonResponse(button, this);
					}

					#region Captions

					/// <summary>
					/// Returns the single shared static table rather than a copy. Its keys have
					/// gaps, for example 4, 5 and 8.
					/// </summary>
					protected override Dictionary<int, string> GetCaptionsIndex() => Question.captions;

					private static readonly Dictionary<int, string> captions = new Dictionary<int, string>
					{
						{0, "No message prompt needs"},
						{1, "The default message prompt"},
						{2, "Reading startup environment data"},
						{3, "Reading initialization file"},
						{6, "Detecting a smart card"},
						{7, "Entering a smart card PIN"},
						{9, "POST or setup test message"},
						{10, "POST or setup test message (with question)"},
						{16, "Operational group selection"},
						{18, "Request instruction required to continue"},
					};

					#endregion

					#region Texts

					/// <summary>
					/// Uses the same keys as the captions table, so one prompt number pairs a
					/// caption with its prompt text, for example 7 with the PIN prompt.
					/// </summary>
					protected override Dictionary<int, string> GetTextsIndex() => Question.texts;

					private static readonly Dictionary<int, string> texts = new Dictionary<int, string>
					{
						{0, "Processing ..."},
						{1, "Are you sure ..."},
						{2, "Reading startup environment data ..."},
						{3, "Reading initialization file ..."},
						{6, "Detecting smart card, please wait ..."},
						{7, "Please enter your PIN code ..."},
						{9, "System test ..."},
						{10, "Please check that all cables are ..."},
						{16, "Enter a 6-digit maker access code ..."},
						{
							18,
							"Are you sure about processing without paper or envelope..."
						},
					};

					#endregion
				}

				public class Keyboard : Request
				{
					/// <summary>
					/// Kept as the typed keyboard message so that Type can read TextType directly.
					/// </summary>
					private readonly BlackBoxKeyboardMessage message;

					public BlackBoxMessageTextTypes Type
					{
						get { return message.TextType; }
					}

					internal Keyboard(BlackBoxKeyboardMessage message, IBlackBoxChannelTaskSource channel,
						IBlackBoxWorker worker)
						: base(message, channel, worker)
					{
						this.message = message;
					}

					/// <summary>
					/// Only a non-empty string is accepted. Null and "" both throw
					/// ArgumentNullException, and any other type throws ArgumentException. For
					/// example, "123456" yields a TextResponse carrying "123456".
					/// </summary>
					public override Message.Response CreateResponse(object payload)
					{
						if (payload == null)
							throw new ArgumentNullException("payload");

						var text = payload as string;
						if (text != null)
						{
							if (string.IsNullOrEmpty(text))
								throw new ArgumentNullException("payload");
							return new TextResponse(text, this);
						}

						throw new ArgumentException("Invalid argument type. The payload argument must be a 'System.String' class.", "payload");
					}

					#region Captions

					/// <summary>
					/// A new empty table is built on each call, so keyboard requests have no
					/// indexed captions.
					/// </summary>
					protected override Dictionary<int, string> GetCaptionsIndex() => new Dictionary<int, string>();

					#endregion

					#region Texts

					/// <summary>
					/// A new empty table is built on each call, so keyboard requests have no
					/// indexed texts.
					/// </summary>
					protected override Dictionary<int, string> GetTextsIndex() => new Dictionary<int, string>();

					#endregion
				}

				public class Commander : Message
				{
					#region Constructors

					private readonly IBlackBoxChannelTaskSource channel;
					private readonly IBlackBoxWorker worker;

					public string Key { get; }

					/// <summary>
					/// The key is stored exactly as given, with no check.
					/// </summary>
					public Commander(string key, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker) : base(channel, worker)
					{
						this.Key = key;
						this.channel = channel;
						this.worker = worker;
					}

					#endregion
				}

				public abstract class Response : Message
				{
					private readonly IRequest request;

					#region Constructors

					/// <summary>
					/// The request must also be a Message, because its Worker is read through a
					/// cast. A request of another type throws InvalidCastException, and a null
					/// request fails on the Channel access.
					/// </summary>
					protected Response(IRequest request) : base(request.Channel, ((Message)request).Worker)
					{
						this.request = request;
					}

					public IRequest GetRequest()
					{
						return this.request;
					}
				}

				public abstract class Response<TPayload> : Response where TPayload : class
				{
					public TPayload Payload { get; }

					/// <summary>
					/// The payload is required; null throws before the request link is used by
					/// anything else.
					/// </summary>
					protected Response(IRequest request, TPayload payload) : base(request)
					{
						if (payload == null)
							throw new ArgumentNullException("payload", "The payload provided for the response was null.");
						this.Payload = payload;
					}
				}

				internal sealed class ButtonResponse : Response
				{
					public BlackBoxMessageButtons Button { get; }

					/// <summary>
					/// Derives from the non-generic Response, so the button is exposed as Button
					/// rather than Payload.
					/// </summary>
					internal ButtonResponse(BlackBoxMessageButtons button, Request request) : base(request)
					{
						this.Button = button;
					}
				}

				internal sealed class TextResponse : Response
				{
					public string Text { get; }

					internal TextResponse(string text, IRequest request) : base(request)
					{
						this.Text = text;
					}
				}

				#endregion

				#region Errors

				public partial class Error : Message, IError
				{
					#region Constructors

					internal Error(int errorNumber, string description, IBlackBoxChannelTaskSource channel,
						IBlackBoxWorker worker)
						: base(channel, worker)
					{
						this.Description = description;
						this.ErrorNumber = errorNumber;
						// If the number is absent from the table, ErrorText keeps its "*Unknown BB
						// Error*" initializer.
						if (Error.errorTextsByNumber.ContainsKey(errorNumber))
							this.ErrorText = Error.errorTextsByNumber[errorNumber];
					}

					#endregion

					public int ErrorNumber { get; }

					public string Description { get; }

					public string ErrorText { get; } = "*Unknown BB Error*";
				}

				#endregion
			}
		}
	}
}
