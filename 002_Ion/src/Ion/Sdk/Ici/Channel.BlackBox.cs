using Ion.Sdk.Idi;
using Ion.Sdk.Logging;
using static Ion.Sdk.Ici.BlackBox;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;
using Ion.Sdk.Shared;
using Ion.Tools.Interop;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        public static partial class BlackBox
        {
            public abstract partial class Message : IMessage
            {
                public partial class Error : Message, IError
                {
                    private static Dictionary<int, string> errorTextsByNumber = new Dictionary<int, string>
                    {
                        { 1, "ERROR_CODE_0001" },
                        { 2, "ERROR_CODE_0002" },
                        { 3, "ERROR_CODE_0003" },
                        { 4, "ERROR_CODE_0004" },
                        { 5, "ERROR_CODE_0005" },
                        { 6, "ERROR_CODE_0006" },
                        { 7, "ERROR_CODE_0007" },
                        { 8, "ERROR_CODE_0008" },
                        { 9, "ERROR_CODE_0009" },
                        { 10, "ERROR_CODE_0010" }
                    };
                }

                #region Message types

                /// <summary>
                /// Custom (probably user defined) message to display on the black box device.
                /// </summary>
                public class Custom : Request
                {
                    private readonly string text;
                    public override string Text { get => this.text; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="Custom"/> class.
                    /// </summary>
                    /// <param name="message">The message.</param>
                    /// <param name="channel">The channel.</param>
                    internal Custom(BlackBoxCustomMessage message, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(message, channel, worker)
                    {
                        this.text = message.Text;
                    }

                    /// <summary>
                    /// Elicit the black box to create its response for this request.
                    /// </summary>
                    /// <param name="payload">Possible payload for the response (not used).</param>
                    /// <returns>The response</returns>
                    public override Response CreateResponse(object payload = null)
                    {
                        return new ButtonResponse(BlackBoxMessageButtons.Ok, this);
                    }

                    /// <summary>
                    /// Gets the caption references index.
                    /// </summary>
                    /// <returns>The index</returns>
                    protected override Dictionary<int, string> GetCaptionsIndex()
                    {
                        return new Dictionary<int, string>();
                    }

                    /// <summary>
                    /// Gets the text references index.
                    /// </summary>
                    /// <returns>The index</returns>
                    protected override Dictionary<int, string> GetTextsIndex()
                    {
                        return new Dictionary<int, string>();
                    }
                }

                /// <summary>
                /// Message indicating a request to transmit results (of whichever kind).
                /// </summary>
                public class Transmit : Message
                {
                    /// <summary>
                    /// Initializes a new instance of the <see cref="Transmit"/> class.
                    /// </summary>
                    /// <param name="channel">The channel.</param>
                    internal Transmit(IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                    }
                }

                /// <summary>
                /// Message indicating (switching on/off) a test uut status indicator.
                /// </summary>
                public class MeasuringStatus : Message, IMeasuringStatus
                {
                    /// <summary>
                    /// The texts associated with status indicator ids; some have a placeholder for a value. Some of these ids are never actually used.
                    /// Ids greater than 1000 are "user defined", from the black box's pov.
                    /// </summary>
                    private static readonly Dictionary<int, string> statusTextById = new Dictionary<int, string>
                    {
                        { 0, "Say nothing" },
                        { 1, "Measuring..." },
                        { 2, "Measuring latest reading is {0}" },
                        { 3, "Measuring leakage resistance" },
                        { 4, "Measuring low res" },
                        { 16, "R = inf" },
                        { 17, "R = 0.5 ohm" },
                        { 19, "Resistance is {0}" },
                        { 28, "R-baseline measurement - apply 10 ohm resistor" },
                        { 29, "Measuring R-baseline" },
                        { 30, "R-baseline is {0}" },
                        { 46, "You have not verified the correct value on the resistor" },
                        { 47, "Must measure control resistor" },
                        { 48, "Trimming {0}%" },
                        { 49, "Trimming 99%" },
                        { 50, "Trimming 100%" },
                        { 51, "Measuring R-baseline" },
                        { 53, "Leakage resistance is {0}" }
                    };

                    /// <summary>
                    /// Gets the id.
                    /// </summary>
                    public int StatusId { get; }

                    /// <summary>
                    /// Gets the text.
                    /// </summary>
                    public string Text { get; }

                    /// <summary>
                    /// Gets the value.
                    /// </summary>
                    public string Value { get; }

                    /// <summary>
                    /// Gets a value indicating whether the units status indicator should be set on or off.
                    /// </summary>
                    public bool IsShowing { get; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="MeasuringStatus"/> class.
                    /// </summary>
                    /// <param name="id">The id.</param>
                    /// <param name="isShowing">if set to <c>true</c> [is showing].</param>
                    /// <param name="value">The value for any placeholder in the status text.</param>
                    /// <param name="channel">The channel.</param>
                    internal MeasuringStatus(int id, bool isShowing, string value, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                        this.StatusId = id;
                        this.IsShowing = isShowing;

                        // Update message text & value.
                        if (statusTextById.ContainsKey(id))
                        {
                            string text = statusTextById[id];
                            this.Text = string.Format(text, value ?? string.Empty);
                        }

                        this.Value = value ?? string.Empty;
                    }
                }

                /// <summary>
                /// Message indicating (switching on/off) a test uut icon.
                /// </summary>
                public class Icon : Message, IIcon
                {
                    /// <summary>
                    /// Gets the icon (bitmap) id.
                    /// </summary>
                    public int IconId { get; }

                    /// <summary>
                    /// Gets a value indicating whether the icon should be set on or off.
                    /// </summary>
                    public bool IsShowing { get; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="Icon"/> class.
                    /// </summary>
                    /// <param name="id">The id.</param>
                    /// <param name="isShowing">if set to <c>true</c> [is showing].</param>
                    /// <param name="channel">The channel.</param>
                    public Icon(int id, bool isShowing, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                        this.IconId = id;
                        this.IsShowing = isShowing;
                    }
                }

                /// <summary>
                /// Message indicating the keys to be displayed.
                /// </summary>
                public class AvailableKeys : Message, IAvailableKeys
                {
                    /// <summary>
                    /// Gets the keys to display on the black box device.
                    /// </summary>
                    public List<string> Keys { get; } = new List<string>();

                    /// <summary>
                    /// Initializes a new instance of the <see cref="AvailableKeys" /> class.
                    /// </summary>
                    /// <param name="channel">The channel.</param>
                    internal AvailableKeys(IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                    }
                }

                /// <summary>
                /// Message indicating the actions to be displayed.
                /// </summary>
                public class AvailableActions : Message, IAvailableActions
                {
                    /// <summary>
                    /// Gets the actions to display on the black box device.
                    /// </summary>
                    public List<string> Actions { get; } = new List<string>();

                    /// <summary>
                    /// Initializes a new instance of the <see cref="AvailableActions" /> class.
                    /// </summary>
                    /// <param name="channel">The channel.</param>
                    internal AvailableActions(IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                    }
                }

                /// <summary>
                /// Message indicating a measurement result.
                /// Sent to the black box device when new measurement results are available, while running test sequence.
                /// </summary>
                public class IntermediateResult : Message, IIntermediateResult
                {
                    /// <summary>
                    /// Gets the index of the sequence step to which this measurement result belongs.
                    /// </summary>
                    public int SequenceStepIndex { get; }

                    /// <summary>
                    /// Gets the total count of the distinctly loggable measurement results in the sequence step to which this measurement result belongs.
                    /// If 0, then not currently known.
                    /// </summary>
                    public int SequenceStepCount { get; }

                    /// <summary>
                    /// Gets the result.
                    /// </summary>
                    public MeasurementResult Result { get; }

                    /// <summary>
                    /// Gets the measurement id.
                    /// </summary>
                    public int MeasurementId { get; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="IntermediateResult"/> class.
                    /// </summary>
                    /// <param name="sequenceStepIndex">The sequence step index.</param>
                    /// <param name="sequenceStepCount">
                    /// The sequence step count; maybe 0 to indicate not currently known (typically for non-simple measurements).
                    /// </param>
                    /// <param name="result">The result.</param>
                    /// <param name="measurementId">The measurement id.</param>
                    /// <param name="channel">The channel.</param>
                    /// <exception cref="System.ArgumentNullException">result</exception>
                    internal IntermediateResult(int sequenceStepIndex, int sequenceStepCount, MeasurementResult result, int measurementId, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                        this.SequenceStepIndex = sequenceStepIndex;
                        this.SequenceStepCount = sequenceStepCount;
                        this.Result = result ?? throw new ArgumentNullException(nameof(result));
                        this.MeasurementId = measurementId;
                    }
                }

                /// <summary>
                /// Message indicating a measurement result stream data-point.
                /// Sent to the black box device when new measurement results are available, while running test sequence.
                /// </summary>
                public class IntermediateResultStream : Message, IIntermediateResultStream
                {
                    /// <summary>
                    /// Gets the index of the sequence step to which this measurement result belongs.
                    /// </summary>
                    public int SequenceStepIndex { get; } = 0;

                    /// <summary>
                    /// Gets the total count of the distinctly loggable measurement results in the sequence step to which this measurement result belongs.
                    /// If 0, then not currently known.
                    /// </summary>
                    public int SequenceStepCount { get; } = 0;

                    /// <summary>
                    /// Gets the index if the data point is indexable.
                    /// </summary>
                    public int? Index { get; }

                    /// <summary>
                    /// Gets the measurement id.
                    /// </summary>
                    public int MeasurementId { get; }

                    /// <summary>
                    /// Gets the the new, completed measurement result stream.
                    /// </summary>
                    public MeasurementGraphStream Stream { get; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="IntermediateResultStream"/> class.
                    /// </summary>
                    /// <param name="sequenceStepIndex">The sequence step index.</param>
                    /// <param name="sequenceStepCount">
                    /// The sequence step count; maybe 0 to indicate not currently known (typically for non-simple measurements).
                    /// </param>
                    /// <param name="index">The index if the data point is indexable.</param>
                    /// <param name="measurementId">The measurement id.</param>
                    /// <param name="stream">The stream.</param>
                    /// <param name="channel">The channel.</param>
                    internal IntermediateResultStream(int sequenceStepIndex, int sequenceStepCount, int? index, int measurementId, MeasurementGraphStream stream, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                        this.SequenceStepIndex = sequenceStepIndex;
                        this.SequenceStepCount = sequenceStepCount;
                        this.Index = index;
                        this.MeasurementId = measurementId;
                        this.Stream = stream;
                    }
                }

                /// <summary>
                /// Message indicating a request to perform an inspection.
                /// </summary>
                public class PerformInspection : Message, IPerformInspection
                {
                    /// <summary>
                    /// Gets the index of the sequence step to which this measurement result belongs.
                    /// </summary>
                    public int SequenceStepIndex { get; }

                    /// <summary>
                    /// Gets the total count of visual verification steps preceding this one in the top-level sequence.
                    /// If 0, then the total count is not currently known.
                    /// </summary>
                    public int SequenceStepCount { get; }

                    /// <summary>
                    /// Gets the inspection.
                    /// </summary>
                    public IEmptyInspection Inspection { get; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="PerformInspection"/> class.
                    /// </summary>
                    /// <param name="sequenceStepIndex">The sequence step index.</param>
                    /// <param name="sequenceStepCount">The total count of visual verification steps in the test sequence.</param>
                    /// <param name="inspection">The inspection.</param>
                    /// <param name="channel">The channel.</param>
                    /// <exception cref="System.ArgumentNullException">Inspection configuration must be provided.</exception>
                    public PerformInspection(int sequenceStepIndex, int sequenceStepCount, IEmptyInspection inspection, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                        this.SequenceStepIndex = sequenceStepIndex;
                        this.SequenceStepCount = sequenceStepCount;
                        this.Inspection = inspection ?? throw new ArgumentNullException(nameof(inspection));
                    }

                    /// <summary>
                    /// Elicit the black box to create its response for this request.
                    /// </summary>
                    /// <param name="payload">An inspection (a matrix, maybe with images) instance.</param>
                    /// <returns>The response</returns>
                    public Response CreateResponse(object payload)
                    {
                        if (payload is IEmptyInspection inspection)
                            return new InspectionResponse(this, inspection);
                        else
                            throw new ArgumentException(nameof(payload), nameof(payload));
                    }

                    /// <summary>
                    /// Cancel request.
                    /// </summary>
                    public void CancelRequest()
                    {
                        this.Channel.ExecuteAction(Ion.Sdk.Ici.BlackBox.Predefined.Actions.StopTest);
                    }

                    /// <summary>
                    /// Inspection (menu) response from operator.
                    /// </summary>
                    private class InspectionResponse : Response<IInspection>
                    {
                        /// <summary>
                        /// Initializes a new instance of the <see cref="InspectionResponse"/> class.
                        /// </summary>
                        /// <param name="request">The request we respond to.</param>
                        /// <param name="inspection">The inspection configuration.</param>
                        public InspectionResponse(PerformInspection request, IEmptyInspection inspection)
                            : base(request, inspection)
                        {
                        }
                    }
                }

                /// <summary>
                /// Wraps requests for touch tests.
                /// </summary>
                public class TouchTest : Message, ITouchTest
                {
                    /// <summary>
                    /// Gets the option pertaining to the menu used to configure the touch test.
                    /// </summary>
                    public string Option { get; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="TouchTest"/> class.
                    /// </summary>
                    /// <param name="channel">The channel.</param>
                    /// <param name="option">The option.</param>
                    public TouchTest(TouchTestMessage option, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                        this.Option = option.ToString();
                    }
                }

                /// <summary>
                /// Wraps requests for test jobs or (method groups).
                /// </summary>
                public class SingleTestStart : Message
                {
                    /// <summary>
                    /// Gets the test method id.
                    /// </summary>
                    public int TestId { get; }

                    /// <summary>
                    /// Gets the current step index.
                    /// </summary>
                    public int StepIndex { get; }

                    /// <summary>
                    /// Gets the count of asynchronous tests in the sequence (including this one). 0 = unknown.
                    /// </summary>
                    public int StepCount { get; }

                    /// <summary>
                    /// Initializes a new instance of the <see cref="SingleTestStart"/> class.
                    /// </summary>
                    /// <param name="channel">The channel.</param>
                    /// <param name="test">The test.</param>
                    /// <exception cref="ArgumentNullException">Test is mandatory</exception>
                    internal SingleTestStart(int stepIndex, int stepCount, IciSingleTest test, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                        : base(channel, worker)
                    {
                        var methodId = test?.Measurement?.MeasurementId;
                        this.TestId = methodId ?? throw new ArgumentNullException(nameof(test));
                        this.StepIndex = stepIndex;
                        this.StepCount = stepCount;
                    }
                }

                /// <summary>
                /// Wraps requests for end of a test (in a method group).
                /// </summary>
                public partial class SingleTestEnd : Message
                {
                    /// <summary>
                    /// Gets the test method id.
                    /// </summary>
                    public int TestId { get; }

                    /// <summary>
                    /// Gets the current step index.
                    /// </summary>
                    public int StepIndex { get; }

                    /// <summary>
                    /// Gets the count of tests in the sequence (including this one). 0 = unknown.
                    /// </summary>
                    public int StepCount { get; }
                }

                #endregion
            }
        }
    }
}
