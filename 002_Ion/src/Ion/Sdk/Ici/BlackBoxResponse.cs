using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Idi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici
{
	internal abstract partial class BlackBoxResponse : BlackBoxCommand
	{
		private const string HELP = "HELP";
		private const string MSG = "MSG";
		private const string COMMANDER = "COMMANDER";
		private const string ERROR = "ERROR";
		private const string AT = "AT";
		private const string ST = "ST";
		private const string IS = "IS";

		protected BlackBoxCommand Command { get; }

		public object Payload { get; protected set; }

		/// <summary>
		/// Creates a new instance of the <see cref="BlackBoxResponse"/> clas.
		/// </summary>
		/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
		protected BlackBoxResponse(BlackBoxCommand command)
			: base(command.Name)
		{
			Command = command;
		}

		public static BlackBoxResponse Resolve(BlackBoxCommand command)
		{
			switch (command.Name?.ToUpperInvariant())
			{
				case HELP:
					return Help.Resolve(command);

				case MSG:
					return new Message(command);

				case COMMANDER:
					return new Commander(command);

				case ERROR:
					return new Error(command);

				case AT:
					return AutoSequence.Resolve(command) as BlackBoxResponse;

				case ST:
					return SingleTest.Resolve(command) as BlackBoxResponse;

				case IS:
					return Inspection.Resolve(command) as BlackBoxResponse;

				default:
					throw new InstrumentChannelCommunicationException("Unknown black box response " + command.Name + ".", null);
			}
		}

		/// <summary>
		/// Asynchronously resolves a <see cref="BlackBoxCommand"/>.
		/// </summary>
		public static async Task<BlackBoxResponse> ResolveAsync(BlackBoxCommand command)
		{
			switch (command.Name?.ToUpperInvariant())
			{
				case HELP:
					return Help.Resolve(command);

				case MSG:
					return new Message(command);

				case COMMANDER:
					return new Commander(command);

				case ERROR:
					return new Error(command);

				case AT:
					return AutoSequence.Resolve(command) as BlackBoxResponse;

				case ST:
					return await SingleTest.ResolveAsync(command) as BlackBoxResponse;

				case IS:
					return Inspection.Resolve(command) as BlackBoxResponse;

				default:
					throw new InstrumentChannelCommunicationException("Unknown black box response " + command.Name + ".", null);
			}
		}

		protected static Dictionary<string, SettingLine> IndexParameters(List<SettingLine> parameters)
		{
			var dictionary = new Dictionary<string, SettingLine>(StringComparer.OrdinalIgnoreCase);

			foreach (var param in parameters)
				dictionary[param.Primary] = param;

			return dictionary;
		}

		#region Help
		internal abstract class Help : BlackBoxResponse
		{
			public List<string> Payload { get; } = new List<string>();

			/// <summary>
			/// Creates a new instance of the <see cref="Help"/> class.
			/// </summary>
			/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
			protected Help(BlackBoxCommand command)
				: base(command)
			{
				if (!string.IsNullOrEmpty(command.Parameters[1].Detail))
					Payload.AddRange(command.Parameters[1].Detail.Split(','));

				((BlackBoxResponse)this).Payload = Payload;
			}

			protected void Parse(System.Action parseAction)
			{
				try
				{
					parseAction();
				}
				catch (Exception e)
				{
					throw new InstrumentChannelCommunicationException("BlackBoxMessage.Parse failed.", e);
				}
			}

			public static Help Resolve(BlackBoxCommand command)
			{
				try
				{
					var firstParameter = command.Parameters[1];

					if (firstParameter.Primary == "#")
						return new Key(command);
					else if (firstParameter.Primary == "*")
						return new Action(command);
					else
						return null;
				}
				catch (Exception e)
				{
					throw new InstrumentChannelCommunicationException("HELP.Resolve failed.", e);
				}
			}

			/// <summary>
			/// Describes a HELP response containing key info.
			/// </summary>
			public sealed class Key : Help
			{
				/// <summary>
				/// Creates a new instance of the <see cref="Key"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public Key(BlackBoxCommand command)
					: base(command)
				{
				}
			}

			/// <summary>
			/// Describes a HELP response containing action info.
			/// </summary>
			public sealed class Action : Help
			{
				/// <summary>
				/// Creates a new instance of the <see cref="Action"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public Action(BlackBoxCommand command)
					: base(command)
				{
				}
			}
		}
		#endregion

		#region Message
		/// <summary>
		/// Describes messages information.
		/// </summary>
		internal sealed class Message : BlackBoxResponse
		{
			public BlackBoxMessage Payload { get; }

			/// <summary>
			/// Creates a new instance of the <see cref="Message"/> class.
			/// </summary>
			/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
			public Message(BlackBoxCommand command)
				: base(command)
			{
				Payload = BlackBoxMessage.Parse(command);
				if (Payload == null)
					throw new InstrumentChannelCommunicationException("Message.Payload must not be NULL.", null);

				((BlackBoxResponse)this).Payload = Payload;
			}
		}
		#endregion

		#region Commander
		/// <summary>
		/// Describes a Commander response.
		/// </summary>
		internal sealed class Commander : BlackBoxResponse
		{
			public const string KEY = "KEY";

			public string Key { get; }

			/// <summary>
			/// Creates a new instance of the <see cref="Commander"/> class.
			/// </summary>
			/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
			public Commander(BlackBoxCommand command)
				: base(command)
			{
				var parameters = IndexParameters(command.Parameters);
				Key = parameters[KEY].Detail;
			}
		}
		#endregion

		#region Error
		/// <summary>
		/// Describes an error respond from Black Box.
		/// </summary>
		internal sealed class Error : BlackBoxResponse
		{
			public int Payload { get; }

			public string Comment { get; }

			/// <summary>
			/// Creates a new instance of the <see cref="Error"/> class.
			/// </summary>
			/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
			public Error(BlackBoxCommand command)
				: base(command)
			{
				try
				{
					Payload = int.Parse(command.Id);
					((BlackBoxResponse)this).Payload = Payload;
					Comment = command.Comment;
				}
				catch (Exception e)
				{
					throw new InstrumentChannelCommunicationException("ERROR.Parse failed", e);
				}
			}
		}
		#endregion

		#region Single Tests

		internal static class SingleTest
		{
			private const string AT_STEP = "AT_STEP";
			private const string COUNT = "COUNT";
			private const string STREAM = "STREAM";
			private const string PARAMETER = "PARAMETER";
			private const string RESULT = "RESULT";
			private const string LIMIT = "LIMIT";
			private const string START = "START";
			private const string END = "END";
			private const string STATUS = "STATUS";
			private const string TOUCH_TEST = "TOUCH_TEST";
			private const string ICON_ON = "ICON_ON";
			private const string ICON_OFF = "ICON_OFF";
			private const string MEASURING_STATUS_ON = "MEASURING_STATUS_ON";
			private const string MEASURING_STATUS_OFF = "MEASURING_STATUS_OFF";
			private const string ACTIONS = "ACTIONS";
			private const string POS = "POS";

			/// <summary>
			/// The three parameters following the command name here are not really parameters since their name may be not unique.
			/// SingleTestResponse will parse them so we do not include them here to avoid hasSequenceStepInfo.
			/// </summary>
			private static readonly HashSet<string> sequenceStepInfoParams = new HashSet<string>() { AT_STEP, COUNT };

			/// <summary>
			/// Resolves the single test.
			/// </summary>
			/// <param name="command">The black box command.</param>
			/// <returns><see cref="ISingleTestResponse"/> single test response.</returns>
			public static ISingleTestResponse Resolve(BlackBoxCommand command)
			{
				try
				{
					var firstParameter = command.Parameters
						.Skip(1).SkipWhile(p => sequenceStepInfoParams.Contains(p.Primary))
						.FirstOrDefault();

					if (firstParameter == null)
						return null;

					switch (firstParameter.Primary)
					{
						case STREAM:
							return IntermediateResultStream.From(command);
						case PARAMETER:
							return Parameter.From(command);
						case RESULT:
							return IntermediateResult.From(command);
						case LIMIT:
							return Limit.From(command);
						case START:
							return Start.From(command);
						case END:
							return End.From(command);
						case STATUS:
							return Status.From(command);
						case TOUCH_TEST:
							return TouchTest.From(command);
						case ICON_ON:
							return IconOn.From(command);
						case ICON_OFF:
							return IconOff.From(command);
						case MEASURING_STATUS_ON:
							return MeasuringStatusOn.From(command);
						case MEASURING_STATUS_OFF:
							return MeasuringStatusOff.From(command);
						case ACTIONS:
							return Actions.From(command);
						default:
							return null;
					}
				}
				catch (Exception e)
				{
					throw new InstrumentChannelCommunicationException("Parsing single test failed", e);
				}
			}

			/// <summary>
			/// Asynchronously resolves the single test.
			/// </summary>
			/// <param name="command">The black box command.</param>
			/// <returns><see cref="ISingleTestResponse"/> single test response.</returns>
			public static async Task<ISingleTestResponse> ResolveAsync(BlackBoxCommand command)
			{
				try
				{
					var firstParameter = command.Parameters
						.Skip(1).SkipWhile(p => sequenceStepInfoParams.Contains(p.Primary))
						.FirstOrDefault();

					if (firstParameter == null)
						return null;
					
					switch (firstParameter.Primary)
					{
						case STREAM:
							return await IntermediateResultStream.FromAsync(command);
						case PARAMETER:
							return Parameter.From(command);
						case RESULT:
							return IntermediateResult.From(command);
						case LIMIT:
							return Limit.From(command);
						case START:
							return Start.From(command);
						case END:
							return End.From(command);
						case STATUS:
							return Status.From(command);
						case TOUCH_TEST:
							return TouchTest.From(command);
						case ICON_ON:
							return IconOn.From(command);
						case ICON_OFF:
							return IconOff.From(command);
						case MEASURING_STATUS_ON:
							return MeasuringStatusOn.From(command);
						case MEASURING_STATUS_OFF:
							return MeasuringStatusOff.From(command);
						case ACTIONS:
							return Actions.From(command);
						default:
							return null;
					}
				}
				catch (Exception e)
				{
					throw new InstrumentChannelCommunicationException("Parsing single test failed", e);
				}
			}

			internal abstract class SingleTestResponse<TPayload> : BlackBoxResponse, ISingleTestResponse
			{
				public int? SequenceStepIndex { get; private set; }

				public int? SequenceStepCount { get; private set; }

				public new TPayload Payload
				{
					get => (TPayload)base.Payload;
					protected set => base.Payload = value;
				}

				/// <summary>
				/// The following (global parameters) would normally be identifiable by their name only
				/// (since they are not nested like parameters), but since the response's third parameter
				/// or the 4th in some responses ruins this, we filter page and channel.
				/// </summary>
				private HashSet<string> globalParams = new HashSet<string>() { "PAGE", "CHANNEL" };

				/// <summary>
				/// Creates a new instance of the <see cref="SingleTestResponse{TPayload}"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				protected SingleTestResponse(BlackBoxCommand command)
					: base(command)
				{
				}

				protected void Parse(System.Action parseAction)
				{
					try
					{
						parseAction();

						var stepAndCountParameter = base.Command.Parameters
							.Skip(1).FirstOrDefault(p => p.Primary == "AT_STEP");

						string value = stepAndCountParameter?.Alternate;
						if (string.IsNullOrEmpty(value))
							value = "";
						if (int.TryParse(value, out int result))
							SequenceStepIndex = result;

						var stepAndCountParameter2 = base.Command.Parameters
							.Skip(1).FirstOrDefault(p => p.Primary == "COUNT");
						string value2 = stepAndCountParameter2?.Alternate;
						if (string.IsNullOrEmpty(value2))
							value2 = "";
						if (int.TryParse(value2, out int result2))
							SequenceStepCount = result2;
					}
					catch (Exception e)
					{
						throw new InstrumentChannelCommunicationException("SingleTestResponse.Parse failed", e);
					}
				}

				protected async Task ParseAsync(Func<Task> parseFunc)
				{
					try
					{
						await parseFunc();

						var stepAndCountParameter = base.Command.Parameters
							.Skip(1).FirstOrDefault(p => p.Primary == "AT_STEP");

						string value = stepAndCountParameter?.Alternate;
						if (string.IsNullOrEmpty(value))
							value = "";
						if (int.TryParse(value, out int result))
							SequenceStepIndex = result;

						var stepAndCountParameter2 = base.Command.Parameters
							.Skip(1).FirstOrDefault(p => p.Primary == "COUNT");
						string value2 = stepAndCountParameter2?.Alternate;
						if (string.IsNullOrEmpty(value2))
							value2 = "";
						if (int.TryParse(value2, out int result2))
							SequenceStepCount = result2;
					}
					catch (Exception e)
					{
						throw new InstrumentChannelCommunicationException("SingleTestResponse.Parse failed", e);
					}
				}

				protected override SettingLine GetParameter()
					=> base.Command.Parameters
						.Skip(1)
						.FirstOrDefault(p => !globalParams.Contains(p.Primary));
			}

			/// <summary>
			/// Describes a single test START command.
			/// </summary>
			internal sealed class Start : SingleTestResponse<IciSingleTest>
			{
				private Start(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						Payload = new IciSingleTest(new IciMeasurement());
						Payload.Measurement.MeasurementId = int.Parse(command.Parameters[1].Alternate);
					});
				}

				public static Start From(BlackBoxCommand command) => new Start(command);
			}

			/// <summary>
			/// Describes a single test END command.
			/// </summary>
			internal sealed class End : BlackBoxResponse, ISingleTestResponse
			{
				/// <summary>
				/// Creates a new instance of the <see cref="End"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				private End(BlackBoxCommand command)
					: base(command)
				{
				}

				public static End From(BlackBoxCommand command) => new End(command);
			}

			/// <summary>
			/// Describes intermediate test result
			/// </summary>
			internal sealed class IntermediateResult : SingleTestResponse<IciMeasurementResult>
			{
				/// <summary>
				/// Creates a new instance of the <see cref="IntermediateResult"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				private IntermediateResult(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						var statusParameter = GetParameter();
						var statusBBParam = command.Parameters.FirstOrDefault(item => item.Primary == STATUS);
						GeneralStatus status = BlackBox.BlackBoxService.ParseGeneralStatus(statusBBParam?.Detail);

						Payload = new IciMeasurementResult(int.Parse(statusParameter.Alternate), statusParameter.Detail, status);
					});
				}

				public static IntermediateResult From(BlackBoxCommand command) => new IntermediateResult(command);
			}

			/// <summary>
			/// Describes a state test parameter result.
			/// </summary>
			internal sealed class Parameter : SingleTestResponse<IciBaseParameterWithGeneralValue>
			{
				/// <summary>
				/// Creates a new instance of an <see cref="Parameter"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				private Parameter(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						var first = GetParameter();

						Payload = new IciBaseParameterWithGeneralValue(int.Parse(first.Alternate), first.Detail);
					});
				}


				public static Parameter From(BlackBoxCommand command) => new Parameter(command);
			}

			/// <summary>
			/// Describes a state test limit.
			/// </summary>
			internal sealed class Limit : SingleTestResponse<IciMeasurementLimit>
			{
				/// <summary>
				/// Creates a new instance of an <see cref="Limit"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				private Limit(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						var first = GetParameter();

						Payload = new IciMeasurementLimit(int.Parse(first.Alternate), first.Detail);
					});
				}

				public static Limit From(BlackBoxCommand command) => new Limit(command);
			}

			/// <summary>
			/// Describes the result stream of a single measurement (used to display a graph for a single measurement normally on the Run screen)
			/// </summary>
			internal sealed class IntermediateResultStream : SingleTestResponse<IciMeasurementGraphStream>
			{
				public int? Index { get; private set; }

				/// <summary>
				/// Gets the 0 based index of the measurement (will be 0 for the first measurement in the measurement and depend on Index for a subsequent or update measurements)
				/// </summary>
				public int StepIndex { get; private set; }
				/// <summary>
				/// Gets the total number of measurements  in a single measurement(to build the progress bar)
				/// </summary>
				public int StepCount { get; private set; }

				/// <summary>
				/// Initializes an instance of the <see cref="IntermediateResultStream"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				private IntermediateResultStream(BlackBoxCommand command)
					: base(command)
				{
				}

				public static IntermediateResultStream From(BlackBoxCommand command)
				{
					var result = new IntermediateResultStream(command);

					result.Parse(() =>
					{
						var graphStreamId = command.Parameters.Skip(1).FirstOrDefault(item => string.Compare(STREAM, item.Primary, StringComparison.OrdinalIgnoreCase) == 0);

						if (graphStreamId != null && int.TryParse(graphStreamId.Alternate, out var graphId))
						{
							var stepIndex = command.Parameters.FirstOrDefault(item => string.Compare(AT_STEP, item.Primary, StringComparison.OrdinalIgnoreCase) == 0);
							var stepCount = command.Parameters.FirstOrDefault(item => string.Compare(COUNT, item.Primary, StringComparison.OrdinalIgnoreCase) == 0);

							if (stepIndex != null)
								result.StepIndex = int.Parse(stepIndex.Alternate);

							if (stepCount != null)
								result.StepCount = int.Parse(stepCount.Alternate);

							var index = command.Parameters.FirstOrDefault(item => item.Primary == "ID");
							if (index != null)
								result.Index = int.Parse(index.Alternate);

							var graphStream = new IciMeasurementGraphStream
							{
								StreamId = graphId
							};

							var graphStreamInfo = Ion.Sdk.Ddr.DataDisplayInfos.MeasurementGraphStreamInfoList.Get(graphId);
							var axisInfoList = graphStreamInfo.AxisInfoList.ToList();
							var points = new IciMeasurementGraphStreamPoint();
							graphStream.Points.Add(points);
							for (int i = 0; i < axisInfoList.Count; i++)
							{
								var axisInfo = axisInfoList[i];
								var axis = new IciMeasurementGraphStreamAxis
								{
									AxisId = axisInfo.Id
								};
								graphStream.Axes.Add(axis);

								var resultValue = string.Empty;
								var @object = axisInfo.AssociatedObject;

								var parameterInfo = @object as Ion.Sdk.Ddr.ParameterInfo;
								if (parameterInfo != null)
								{
									var statusParameter = command.Parameters.FirstOrDefault(c => c.Primary == "<" + "Parameter Assigned" + ">" && c.Alternate == $"<P:{parameterInfo.Id}>");
									resultValue = statusParameter?.Detail;
								}
								else
								{
									var measurementResultLimitInfo = @object as Ion.Sdk.Ddr.MeasurementResultLimitInfo;
									if (measurementResultLimitInfo != null)
									{
										var statusLimit = command.Parameters.FirstOrDefault(x => x.Primary == "<" + "Limit Assigned" + ">" && x.Alternate == $"<L:{measurementResultLimitInfo.Id}>");
										resultValue = statusLimit?.Detail;
									}
									else
									{
										var measurementResultInfo = @object as Ion.Sdk.Ddr.MeasurementResultInfo;
										if (measurementResultInfo != null)
										{
											var resultParameter = command.Parameters.FirstOrDefault(x => x.Primary == "<" + "Result Assigned" + ">" && x.Alternate == $"<R:{measurementResultInfo.Id}>");
											resultValue = resultParameter?.Detail;
										}
									}
								}

								if (resultValue == null)
									resultValue = string.Empty;

								points.Components.Add(resultValue);
							}

							result.Payload = graphStream;
						}
					});

					return result;
				}

				public static async Task<IntermediateResultStream> FromAsync(BlackBoxCommand command)
				{
					var result = new IntermediateResultStream(command);

					await result.ParseAsync(async () =>
					{
						var graphStreamId = command.Parameters.Skip(1).FirstOrDefault(item => string.Compare(STREAM, item.Primary, StringComparison.OrdinalIgnoreCase) == 0);

						if (graphStreamId != null && int.TryParse(graphStreamId.Alternate, out var graphId))
						{
							var stepIndex = command.Parameters.FirstOrDefault(item => string.Compare(AT_STEP, item.Primary, StringComparison.OrdinalIgnoreCase) == 0);
							var stepCount = command.Parameters.FirstOrDefault(item => string.Compare(COUNT, item.Primary, StringComparison.OrdinalIgnoreCase) == 0);

							if (stepIndex != null)
								result.StepIndex = int.Parse(stepIndex.Alternate);

							if (stepCount != null)
								result.StepCount = int.Parse(stepCount.Alternate);

							var index = command.Parameters.FirstOrDefault(item => item.Primary == "ID");
							if (index != null)
								result.Index = int.Parse(index.Alternate);

							var graphStream = new IciMeasurementGraphStream
							{
								StreamId = graphId
							};

							var graphStreamInfo = await Ddr.DataDisplayInfosAsync.GetMeasurementGraphStreamInfoById(graphId);
							var axisInfoList = (await graphStreamInfo.GetAxisInfoListAsync()).ToList();
							var points = new IciMeasurementGraphStreamPoint();
							graphStream.Points.Add(points);
							for (int i = 0; i < axisInfoList.Count; i++)
							{
								var axisInfo = axisInfoList[i];
								var axis = new IciMeasurementGraphStreamAxis
								{
									AxisId = axisInfo.Id
								};
								graphStream.Axes.Add(axis);

								var resultValue = string.Empty;
								var @object = await axisInfo.GetAssociatedObjectAsync();

								var parameterInfo = @object as Ion.Sdk.Ddr.ParameterInfo;
								if (parameterInfo != null)
								{
									var statusParameter = command.Parameters.FirstOrDefault(c => c.Primary == "<" + "Parameter Assigned" + ">" && c.Alternate == $"<P:{parameterInfo.Id}>");
									resultValue = statusParameter?.Detail;
								}
								else
								{
									var measurementResultLimitInfo = @object as Ion.Sdk.Ddr.MeasurementResultLimitInfo;
									if (measurementResultLimitInfo != null)
									{
										var statusLimit = command.Parameters.FirstOrDefault(x => x.Primary == "<" + "Limit Assigned" + ">" && x.Alternate == $"<L:{measurementResultLimitInfo.Id}>");
										resultValue = statusLimit?.Detail;
									}
									else
									{
										var measurementResultInfo = @object as Ion.Sdk.Ddr.MeasurementResultInfo;
										if (measurementResultInfo != null)
										{
											var resultParameter = command.Parameters.FirstOrDefault(x => x.Primary == "<" + "Result Assigned" + ">" && x.Alternate == $"<R:{measurementResultInfo.Id}>");
											resultValue = resultParameter?.Detail;
										}
									}
								}

								if (resultValue == null)
									resultValue = string.Empty;

								points.Components.Add(resultValue);
							}

							result.Payload = graphStream;
						}
					});

					return result;
				}
			}

			/// <summary>
			/// Describes status of something.
			/// </summary>
			internal sealed class Status : SingleTestResponse<GeneralStatus>
			{
				/// <summary>
				/// Creates a new instance of a <see cref="Status"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				private Status(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						Payload = BlackBox.BlackBoxService.ParseGeneralStatus(Value);
					});
				}

				public static SingleTest.Status From(BlackBoxCommand command) => new SingleTest.Status(command);
			}

			/// <summary>
			/// Describes a touch test.
			/// </summary>
			internal sealed class TouchTest : SingleTestResponse<BlackBox.TouchTestMessage?>
			{
				/// <summary>
				/// Creates a new instance of <see cref="TouchTest"/> class describing a touch test.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				private TouchTest(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						Payload = BlackBox.BlackBoxService.ParseTouchTestMessage(Value);
					});
				}

				public static TouchTest From(BlackBoxCommand command) => new TouchTest(command);
			}

			/// <summary>
			/// Describes a single test ICON ON command.
			/// </summary>
			internal sealed class IconOn : BlackBoxResponse, ISingleTestResponse
			{
				/// <summary>
				/// Creates a new instance of the <see cref="IconOn"/> class.
				/// </summary>
				/// <param name="command">The associated command object.</param>
				private IconOn(BlackBoxCommand command)
					: base(command)
				{
				}

				protected override SettingLine GetParameter()
				{
					return base.Command.Parameters
						.Skip(1)
						.FirstOrDefault(p => p.Primary != "IC_ON");
				}

				public static IconOn From(BlackBoxCommand command) => new IconOn(command);
			}

			/// <summary>
			/// Describes a single test ICON OFF command.
			/// </summary>
			internal sealed class IconOff : SingleTestResponse<int>
			{
				/// <summary>
				/// Creates a new instance of the <see cref="IconOff"/> class.
				/// </summary>
				/// <param name="command">The associated command object.</param>
				private IconOff(BlackBoxCommand command)
					: base(command)
				{
				}

				public static IconOff From(BlackBoxCommand command) => new IconOff(command);
			}

			/// <summary>
			/// Describes a single test MEASURING_STATUS ON command.
			/// </summary>
			internal sealed class MeasuringStatusOn : BlackBoxResponse, ISingleTestResponse
			{
				/// <summary>
				/// Creates a new instance of the <see cref="MeasuringStatusOn"/> class.
				/// </summary>
				/// <param name="command">The associated command object.</param>
				private MeasuringStatusOn(BlackBoxCommand command)
					: base(command)
				{
				}

				protected override SettingLine GetParameter()
				{
					return base.Command.Parameters
						.Skip(1)
						.FirstOrDefault(p => p.Primary != "MEASURING_ST_ON");
				}

				public static MeasuringStatusOn From(BlackBoxCommand command) => new MeasuringStatusOn(command);
			}

			/// <summary>
			/// Describes a single test MEASURING_STATUS OFF command.
			/// </summary>
			internal sealed class MeasuringStatusOff : BlackBoxResponse, ISingleTestResponse
			{
				/// <summary>
				/// Creates a new instance of the <see cref="MeasuringStatusOff"/> class.
				/// </summary>
				/// <param name="command">The associated command object.</param>
				private MeasuringStatusOff(BlackBoxCommand command)
					: base(command)
				{
				}

				protected override SettingLine GetParameter()
				{
					return base.Command.Parameters
						.Skip(1)
						.FirstOrDefault(p => p.Primary != "ID");
				}

				public static MeasuringStatusOff From(BlackBoxCommand command) => new MeasuringStatusOff(command);
			}

			/// <summary>
			/// Describe a single test ACTIONS command. 
			/// </summary>
			internal sealed class Actions : SingleTestResponse<List<string>>
			{
				/// <summary>
				/// Create a new instance of the <see cref="Actions"/> class.
				/// </summary>
				/// <param name="command">The associated command object.</param>
				private Actions(BlackBoxCommand command)
					: base(command)
				{
					Payload = new List<string>();
					Parse(() =>
					{
						if (Value != null)
						{
							Payload.Clear();
							Payload.AddRange(Value.Split(',').Select(s => s.Trim()));
						}
					});
				}

				public static Actions From(BlackBoxCommand command) => new Actions(command);
			}
		}
		#endregion

		#region Inspection
		/// <summary>
		/// Inspection results - the data is slightly different from single test results but
		/// if its possible to use an existing parser then do it!
		/// </summary>
		internal static class Inspection
		{
			#region const
			private const string AT_STEP = "AT_STEP";
			private const string COUNT = "COUNT";
			private const string ID = "ID";
			private const string PARENT_ID = "PARENT_ID";
			private const string START = "START";
			private const string END_DEFINITION = "END_DEFINITION";
			private const string END = "END";
			private const string NAME = "NAME";
			private const string STATUS_VALUES = "STATUS_VALUES";
			private const string CHECK_BOX = "CHECK_BOX";
			private const string CAPTION = "CAPTION";
			private const string STATUS = "STATUS";

			/// <summary>
			/// The three parameters following the command name here are not really parameters since their name may be not unique.
			/// SingleTestResponse will parse them so we do not include them here to avoid hasSequenceStepInfo.
			/// </summary>
			private static readonly HashSet<string> sequenceStepInfoParams = new HashSet<string>() { AT_STEP, COUNT };
			#endregion const

			public static IInspectionResponse Resolve(BlackBoxCommand command)
			{
				try
				{
					var firstParameter = command.Parameters
						.Skip(1).SkipWhile(p => sequenceStepInfoParams.Contains(p.Primary))
						.FirstOrDefault();

					if (firstParameter == null)
						return null;

					switch (firstParameter.Primary)
					{
						case START:
							return new Start(command);
						case NAME:
							return new Name(command);
						case CHECK_BOX:
							return new CheckBox(command);
						case END_DEFINITION:
							return new EndDefinition(command);
						case END:
							return new End(command);
						default:
							return null;
					}
				}
				catch (Exception e)
				{
					throw new InstrumentChannelCommunicationException("Parsing inspection response failed", e);
				}
			}

			#region InspectionResponse

			internal abstract class InspectionResponse<TPayload> : BlackBoxResponse, IInspectionResponse
			{
				public int? SequenceStepIndex { get; private set; }

				public int? SequenceStepCount { get; private set; }

				public new TPayload Payload
				{
					get => (TPayload)base.Payload;
					protected set => base.Payload = value;
				}

				/// <summary>
				/// Creates a new instance of the <see cref="InspectionResponse{TPayload}"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				protected InspectionResponse(BlackBoxCommand command)
					: base(command)
				{
				}

				protected void Parse(System.Action parseAction)
				{
					try
					{
						parseAction();

						var stepAndCountParameter = base.Command.Parameters
							.Skip(1).FirstOrDefault(p => p.Primary == AT_STEP);

						string value = stepAndCountParameter?.Alternate;
						if (string.IsNullOrEmpty(value))
							value = "";
						if (int.TryParse(value, out int result))
							SequenceStepIndex = result;

						var stepAndCountParameter2 = base.Command.Parameters
							.Skip(1).FirstOrDefault(p => p.Primary == COUNT);
						string value2 = stepAndCountParameter2?.Alternate;
						if (string.IsNullOrEmpty(value2))
							value2 = "";
						if (int.TryParse(value2, out int result2))
							SequenceStepCount = result2;
					}
					catch (Exception e)
					{
						throw new InstrumentChannelCommunicationException("SingleTestResponse.Parse failed", e);
					}
				}

				/// <summary>
				/// The following (global parameters) would normally be identifiable by their name only
				/// (since they are not nested like parameters), but since the response's first, third, fourth 
				/// or some other parameter ruins this, we filter out page and channel (so far)
				/// </summary>
				private static readonly HashSet<string> globalParams = new HashSet<string>() { "PAGE", "CHANNEL" };

				protected override SettingLine GetParameter()
					=> base.Command.Parameters
						.Skip(1)
						.FirstOrDefault(p => !globalParams.Contains(p.Primary));
			}
			#endregion InspectionResponse

			#region Start
			internal sealed class Start : InspectionResponse<IciCustomInspection>
			{
				public Start(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						Payload = new IciCustomInspection()
						{
							Guid = command.Parameters.First(p => p.Primary == "UNIQUE_ID").Detail
						};
					});
				}
			}
			#endregion Start

			#region EndDefinition
			internal sealed class EndDefinition : BlackBoxResponse, IInspectionResponse
			{
				public EndDefinition(BlackBoxCommand command)
					: base(command)
				{
				}
			}
			#endregion EndDefinition

			#region End
			internal sealed class End : BlackBoxResponse, IInspectionResponse
			{
				public End(BlackBoxCommand command)
					: base(command)
				{
				}
			}
			#endregion End

			#region Visualization - NAME
			internal sealed class Name : InspectionResponse<(string Name, string Caption)>
			{
				public Name(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						var name = command.Parameters.First(p => p.Primary == NAME).Detail;
						var caption = command.Parameters.First(p => p.Primary == CAPTION).Detail;

						Payload = (name, caption);
					});
				}
			}
			#endregion Visualization - NAME

			#region Visualization - CHECK_BOX
			internal sealed class CheckBox : InspectionResponse<(string Name, string Caption, string Status, string AdditionalInformation, string Id, string ParentId, string StatusValues)>
			{
				public CheckBox(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						var name = string.Empty;
						var caption = string.Empty;
						var status = string.Empty;
						var additionalInfo = string.Empty;
						var id = string.Empty;
						var parentId = string.Empty;
						var statusValues = string.Empty;

						foreach (var param in command.Parameters)
						{
							switch (param.Primary)
							{
								case NAME: name = param.Detail; break;
								case CAPTION: caption = param.Detail; break;
								case STATUS: status = param.Detail; break;
								case "ADDITIONAL_INFORMATION": additionalInfo = param.Detail; break;
								case ID: id = param.Detail; break;
								case PARENT_ID: parentId = param.Detail; break;
								case STATUS_VALUES: statusValues = param.Detail; break;
							}
						}

						Payload = (name, caption, status, additionalInfo, id, parentId, statusValues);
					});
				}
			}
			#endregion Visualization - CHECK_BOX
		}
		#endregion
		#region AutoSequence
		internal static class AutoSequence
		{
			private const string START = "START";
			private const string END = "END";
			private const string STATUS = "STATUS";
			private const string PAUSE = "PAUSE";
			private const string STEP_END_DECISION = "STEP_END_DECISION";
			private const string APPLIANCE_INFO = "APPLIANCE_INFO";
			private const string MEASURING_STATUS_ON = "MEASURING_STATUS_ON";
			private const string MEASURING_STATUS_OFF = "MEASURING_STATUS_OFF";

			internal static IAutoSequenceResponse Resolve(BlackBoxCommand command)
			{
				try
				{
					var firstParameter = command.Parameters[1];

					switch (firstParameter.Primary)
					{
						case START:
							return new Start(command);
						case END:
							return new End(command);
						case STATUS:
							return new Status(command);
						case PAUSE:
							return new Pause(command);
						case STEP_END_DECISION:
							return new StepEndDecision(command);
						case APPLIANCE_INFO:
							return new ApplianceInfo(command);
						case MEASURING_STATUS_ON:
							return new MeasuringStatusOn(command);
						case MEASURING_STATUS_OFF:
							return new MeasuringStatusOff(command);
						default:
							return null;
					}
				}
				catch (Exception e)
				{
					throw new InstrumentChannelCommunicationException("Parsing autosequence response failed", e);
				}
			}

			internal abstract class AutoSequenceResponse<TPayload> : BlackBoxResponse, IAutoSequenceResponse
			{
				public new TPayload Payload
				{
					get => (TPayload)base.Payload;
					protected set => base.Payload = value;
				}

				/// <summary>
				/// Creates a new instance of the <see cref="AutoSequenceResponse{TPayload}"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				protected AutoSequenceResponse(BlackBoxCommand command)
					: base(command)
				{
				}

				protected void Parse(System.Action parseAction)
				{
					try
					{
						parseAction();
					}
					catch (Exception e)
					{
						throw new InstrumentChannelCommunicationException("BlackBoxMessage.Parse failed", e);
					}
				}
			}

			/// <summary>
			/// Describes an AT START response.
			/// </summary>
			internal sealed class Start : BlackBoxResponse, IAutoSequenceResponse
			{
				/// <summary>
				/// Creates a new instance of an <see cref="Start"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public Start(BlackBoxCommand command)
					: base(command)
				{
				}
			}

			/// <summary>
			/// Describes an AT END response.
			/// </summary>
			internal sealed class End : BlackBoxResponse, IAutoSequenceResponse
			{
				/// <summary>
				/// Creates a new instance of an <see cref="End"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public End(BlackBoxCommand command)
					: base(command)
				{
				}
			}

			/// <summary>
			/// Describes an AT STATUS response.
			/// </summary>
			internal sealed class Status : AutoSequenceResponse<GeneralStatus>
			{
				/// <summary>
				/// Creates a new instance of an <see cref="Status"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public Status(BlackBoxCommand command)
					: base(command)
				{
					Payload = BlackBox.BlackBoxService.ParseGeneralStatus(command.Parameters[1].Detail);
				}
			}

			/// <summary>
			/// Describes an AT PAUSE response.
			/// </summary>
			internal sealed class Pause : AutoSequenceResponse<string>, IAutoSequenceResponse
			{
				public const string TYPE = "TYPE";

				public const string DURATION = "DURATION";

				public const string TEXT = "TEXT";

				public const string IMAGE = "IMAGE";

				new public string Type => base.Payload;

				public string Duration { get; private set; } = "0";

				public string Text { get; private set; } = string.Empty;

				public string Image { get; private set; } = string.Empty;

				/// <summary>
				/// Creates a new instance of a <see cref="Pause"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public Pause(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						var parameters = IndexParameters(command.Parameters);
						Payload = parameters[TYPE].Detail;

						if (parameters.TryGetValue(TEXT, out var textParameter))
						{
							var text = textParameter.Detail;
							if (text == null)
								text = string.Empty;
							Text = text;
						}

						if (parameters.TryGetValue(IMAGE, out var imageParameter))
						{
							var image = imageParameter.Detail;
							if (image == null)
								image = string.Empty;
							Image = image;
						}

						Duration = parameters[DURATION].Detail;
					});
				}
			}

			/// <summary>
			/// Describes an AT STEP_END_DECISION response.
			/// </summary>
			internal sealed class StepEndDecision : BlackBoxResponse, IAutoSequenceResponse
			{
				/// <summary>
				/// Creates a new instance of a <see cref="StepEndDecision"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public StepEndDecision(BlackBoxCommand command)
					: base(command)
				{
				}
			}

			/// <summary>
			/// Describes an AT APPLIANCE_INFO response.
			/// </summary>
			internal sealed class ApplianceInfo : AutoSequenceResponse<Ion.Sdk.Ici.ApplianceInfo>, IAutoSequenceResponse
			{
				/// <summary>
				/// Creates a new instance of a <see cref="ApplianceInfo"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public ApplianceInfo(BlackBoxCommand command)
					: base(command)
				{
					Parse(() =>
					{
						var tsn = command.Parameters[2].Detail;
						var ver = command.Parameters[3].Detail;
						var plaid = int.Parse(command.Parameters[4].Detail);

						Payload = new Ion.Sdk.Ici.ApplianceInfo(tsn, ver, plaid);
					});
				}
			}

			/// <summary>
			/// Describes an AT MEASURING_STATUS_ON response.
			/// </summary>
			internal sealed class MeasuringStatusOn : BlackBoxResponse, IAutoSequenceResponse
			{
				/// <summary>
				/// Creates a new instance of a <see cref="MeasuringStatusOn"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public MeasuringStatusOn(BlackBoxCommand command)
					: base(command)
				{
				}

				protected override SettingLine GetParameter()
				{
					return base.Command.Parameters
						.Skip(1)
						.FirstOrDefault();
				}
			}

			/// <summary>
			/// Describes an AT MEASURING_STATUS_OFF response.
			/// </summary>
			internal sealed class MeasuringStatusOff : BlackBoxResponse, IAutoSequenceResponse
			{
				/// <summary>
				/// Creates a new instance of a <see cref="MeasuringStatusOff"/> class.
				/// </summary>
				/// <param name="command">The associated <see cref="BlackBoxCommand"/> instance.</param>
				public MeasuringStatusOff(BlackBoxCommand command)
					: base(command)
				{
				}

				protected override SettingLine GetParameter()
				{
					return base.Command.Parameters
						.Skip(1)
						.FirstOrDefault();
				}
			}
		}
		#endregion
	}
}
