using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Logging;

namespace Ion.Sdk.Ici
{
	/// <summary>
	/// A helper class that simplifies moving data between Idi and Ici.
	/// </summary>
	public static partial class Channel
	{
		#region PV module

		public static partial class PvModule
		{
			/// <summary> 
			/// Serializes a collection of PV module Idi objects to a file. 
			/// </summary>
			public static async Task ToPvModuleAsync(IEnumerable<Ion.Sdk.Idi.PvModule> modules, string fileNamePath)
			{
				var pvModules = new List<IciPvModule>();

				foreach (var module in modules)
				{
					var pvModule = await module.ToObjectAsync();
					pvModules.Add(pvModule);
				}

				using (var stream = new FileStream(fileNamePath, FileMode.Create))
					await WriteAsync(pvModules, stream);
			}
		}

		#endregion

		#region BlackBox

		public static partial class BlackBox
		{
			/// <summary> 
			/// Open an instrument communication channel asynchronously. 
			/// </summary>
			/// <param name="portName">Specifies the serial port.</param>
			/// <param name="baudrate">Specifies the communication speed. Should always be 115200 bit/s.</param>
			/// <param name="sendTimeout">Set timeout protecting against a hanging communication, in ms.</param>
			/// <param name="receiveTimeout">Set timeout protecting against a hanging communication, in ms.</param>
			public static async Task<IBlackBoxChannelTaskSource> OpenAsync(
				string portName,
				int baudrate = 115200, bool isBluetoothConnection = false,
				int sendTimeout = 10000, int receiveTimeout = 10000, int retries = 3,
				string blackBoxPassword = "", string highVoltagePassword = "")
			{
				return Create(
					await Serial.OpenAsync(
						portName, baudrate, isBluetoothConnection,
						sendTimeout, receiveTimeout, retries),
					blackBoxPassword, highVoltagePassword);
			}

			/// <summary> 
			/// Open an instrument communication channel. 
			/// </summary>
			/// <param name="channelTaskSource">Specifies the instrument channel to create the task based channel from.</param>
			public static IBlackBoxChannelTaskSource Create(
				InstrumentChannelTaskSource channelTaskSource,
				string blackBoxPassword = "", string highVoltagePassword = "")
			{
				var taskSource = new BlackBoxChannelTaskSource(
					channelTaskSource.Channel as InstrumentChannel);
				{
					var config = taskSource as IConfiguration;

					config.BlackBoxPassword = blackBoxPassword;
					config.HighVoltagePassword = highVoltagePassword;
				}
				return taskSource;
			}

			#region Hub

			/// <summary> 
			/// It's a hub where the publisher push messages that subscribers may
			/// subscribe to. Used to minimize direct coupling between publisher and
			/// subscriber.
			/// </summary>
			private static readonly MessageHub messageHub = new MessageHub();

			public static IObservable<TMessage> Get<TMessage>()
				where TMessage : Message
				=> messageHub.Get<TMessage>();

			public static void Publish<TMessage>(TMessage message)
				where TMessage : Message
			{
				messageHub.Publish(message);
			}

			public static void Publish(Message.Response response)
			{
				messageHub.Publish(response);
			}

			#endregion

			#region Message

			public abstract partial class Message : IMessage
			{
				#region Properties

				public IBlackBoxChannelTaskSource Channel { get; }

				internal IBlackBoxWorker Worker { get; }

				#endregion

				#region Constructors

				protected Message(IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
				{
					if (channel == null)
						throw new ArgumentNullException("Channel is mandatory.");

					Channel = channel;
					Worker = worker;
				}

				#endregion

				#region Request

				/// <summary>
				/// A request is sent from the black box with the expectation that we should do something,
				/// for example a warning asking whether the user want to continue.
				/// </summary>
				public abstract class Request : Message, IRequest
				{
					#region Common

					/// <summary> Provides common caption texts across all types of messages. </summary>
					protected static class CommonCaptions
					{
						public const string Warning = "Warning";
						public const string Error = "Error";
					}

					#endregion

					#region Properties

					/// <summary> Message status ID. </summary>
					public int Id { get; private set; }

					/// <summary> Content table ID. </summary>
					public int ContentId { get; private set; }

					/// <summary> The message caption. </summary>
					public string Caption { get; private set; }

					/// <summary> The text presented in the message. </summary>
					public virtual string Text { get; private set; }

					/// <summary>  Contains the available responses that can be returned for this message. </summary>
					public List<BlackBoxMessageButtons> AvailableResponses { get; } = new List<BlackBoxMessageButtons>();

					internal BlackBoxMessage Message { get; }

					#endregion

					#region Constructors

					protected Request(BlackBoxMessage message, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
						: base(channel, worker)
					{
						Message = message;

						FillProperties();
					}

					#endregion

					#region Methods

					public abstract Response CreateResponse(object payload);

					private void FillProperties()
					{
						Id = Convert.ToInt32(Message.Id);

						var text = Message.Name;
						Text = text;

						if (int.TryParse(Message.ContentId, out int contentId))
						{
							ContentId = contentId;

							if (string.IsNullOrEmpty(Caption))
							{
								var captions = GetCaptionsIndex();
								Caption = captions.ContainsKey(ContentId) ? captions[ContentId] : string.Empty;
							}

							if (string.IsNullOrEmpty(Text))
							{
								var texts = GetTextsIndex();
								Text = texts.ContainsKey(ContentId) ? texts[ContentId] : string.Format("Request with index {0} has no associated text resource.", Id);
							}
						}
					}

					protected abstract Dictionary<int, string> GetCaptionsIndex();

					protected abstract Dictionary<int, string> GetTextsIndex();

					#endregion
				}

				public partial class Notification : Request
				{
					#region Constructors

					internal Notification(BlackBoxNotificationMessage message, IBlackBoxChannelTaskSource channel, IBlackBoxWorker associatedWorker)
						: base(message, channel, associatedWorker)
					{
						AvailableResponses.Add(BlackBoxMessageButtons.Ok);
					}

					#endregion

					#region Methods

					public override Response CreateResponse(object payload) => new ButtonResponse((BlackBoxMessageButtons)payload, this);

					protected override Dictionary<int, string> GetCaptionsIndex() => captions;

					protected override Dictionary<int, string> GetTextsIndex() => texts;

					#endregion
				}

				#endregion
			}

			#endregion
		}

		#endregion
	}
}
