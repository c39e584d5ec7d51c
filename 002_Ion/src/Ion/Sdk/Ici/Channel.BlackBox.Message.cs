/*
 * Defines the black-box message types and the contracts their messages implement. Each concrete
 * message passes the channel and worker to the Message base and checks or converts its own input
 * in the constructor. Single-test ends and auto-sequence results reject missing test data. Pauses
 * turn the device's duration and type strings into a TimeSpan, a pause type and a warning-icon
 * flag. The interfaces give read-only views of errors, available actions and keys, touch tests,
 * statuses, icons, intermediate results and streams, inspections, requests, results and pauses.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        public static partial class BlackBox
        {
            public abstract partial class Message : IMessage
            {
                public partial class SingleTestEnd : Message
                {
                    /// <summary>
                    /// Takes the id from test.Measurement.MeasurementId. A null test, a null
                    /// measurement and a null id all end in the same ArgumentNullException, so a
                    /// constructed message always has a real id.
                    /// </summary>
                    internal SingleTestEnd(int stepIndex, int stepCount, Data.Tests.IciSingleTest test, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                       : base(channel, worker)
                    {
                        var id = test?.Measurement?.MeasurementId;
                        if (id == null) throw new System.ArgumentNullException("TestId is null");

                        TestId = id.GetValueOrDefault();
                        StepIndex = stepIndex;
                        StepCount = stepCount;
                    }
                }

                public class AutoSequenceResult : Message,IAutoSequenceResult
                {
                    public Idi.SingleTest Test { get; }
                    public int StepIndex { get; }
                    public int StepCount { get; }

                    /// <summary>
                    /// Rejects a null test; the step index and count are stored as given, with no
                    /// range check.
                    /// </summary>
                    internal AutoSequenceResult(int stepIndex, int stepCount, Idi.SingleTest test, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                       : base(channel, worker)
                    {
                        var t = test;
                        if (test == null)
                        {
                            throw new System.ArgumentNullException("Test is null");
                        }

                        Test = t;
                        StepIndex = stepIndex;
                        StepCount = stepCount;
                    }
                }

                public class AutoSequencePause : Message,IAutoSequencePause
                {
                    public string Text { get => this.pause.Text; }
                    public string Image { get => this.pause.Image; }

                    /// <summary>
                    /// Text and Image read from this stored response each time they are accessed.
                    /// </summary>
                    readonly BlackBoxResponse.AutoSequence.Pause pause = null;

                    /// <summary>
                    /// Stays infinite unless the constructor finds a finite duration string with a
                    /// number in it.
                    /// </summary>
                    public System.TimeSpan Duration { get; } = System.Threading.Timeout.InfiniteTimeSpan;
                    /// <summary>
                    /// Stays Passive unless the response type is WarningButtonArmed;
                    /// ShowWarningIcon is set only for the Passive type.
                    /// </summary>
                    public Idi.PauseTypeAutoSequenceCommandParameter.PauseType Type { get; } = Idi.PauseTypeAutoSequenceCommandParameter.PauseType.Passive;
                    public bool ShowWarningIcon { get; } = false;

                    internal AutoSequencePause(BlackBoxResponse.AutoSequence.Pause pause, IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                       : base(channel, worker)
                    {
                        // Duration strings are parsed only when they are not null, empty or
                        // Pinfinite. The regex is unanchored and captures the first run of digits
                        // after P and one letter, read as seconds whatever letter follows, so
                        // PT30S gives 30 seconds. A match with no digits, such as PT, passes an
                        // empty group to int.Parse, which throws FormatException. A string with no
                        // match leaves Duration infinite.
                        if (!IsInfiniteTime(pause.Duration))
                        {
                            var regex = Regex.Match(pause.Duration, "P[A-z]{1}([0-9]+)?");
                            var matches = regex.Success;
                            if (matches)
                                Duration = System.TimeSpan.FromSeconds(int.Parse(regex.Groups[1].Value));
                        }

                        // Type names match case-insensitively; a null or unknown type keeps the
                        // Passive default with no warning icon.
                        if (string.Compare("WarningButtonArmed", pause.Type, System.StringComparison.OrdinalIgnoreCase) == 0)
                            Type = Idi.PauseTypeAutoSequenceCommandParameter.PauseType.WarningButtonArmed;
                        else if (string.Compare("Passive", pause.Type, System.StringComparison.OrdinalIgnoreCase) == 0)
                            ShowWarningIcon = true;


                        // A null pause has already thrown a NullReferenceException at
                        // pause.Duration above.
                        this.pause = pause;
                    }

                    /// <summary>
                    /// Null and empty both count as infinite, so a missing duration never reaches
                    /// the regex.
                    /// </summary>
                    static bool IsInfiniteTime(string text) => string.IsNullOrEmpty(text) || string.Compare("Pinfinite", text, System.StringComparison.OrdinalIgnoreCase) == 0;
                }

                /// <summary>
                /// Carries no data of its own beyond the channel and worker passed to the base.
                /// </summary>
                public class AutoSequenceStepEndDecision : Message
                {
                    internal AutoSequenceStepEndDecision(IBlackBoxChannelTaskSource channel, IBlackBoxWorker worker)
                       : base(channel, worker)
                    { }
                }

                public interface IError : IMessage
                {
                    int ErrorNumber { get; }
                    string ErrorText { get; }
                    string Description { get; }
                }

                public interface IAvailableActions : IMessage
                {
                    System.Collections.Generic.List<string> Actions { get; }
                }

                public interface IAvailableKeys : IMessage
                {
                    System.Collections.Generic.List<string> Keys { get; }
                }

                public interface ITouchTest : IMessage
                {
                    string Option { get; }
                }

                public interface IMeasuringStatus : IMessage
                {
                    int StatusId { get; }
                    string Text { get; }
                    string Value { get; }
                    bool IsShowing { get; }
                }

                /// <summary>
                /// Unlike the other contracts here, IIcon does not extend IMessage, so an icon
                /// exposes no channel.
                /// </summary>
                public interface IIcon
                {
                    int IconId { get; }
                    bool IsShowing { get; }
                }

                public interface IIntermediateResult : IMessage
                {
                    int SequenceStepIndex { get; }
                    int SequenceStepCount { get; }
                    Idi.MeasurementResult Result { get; }
                }

                public interface IIntermediateResultStream : IMessage
                {
                    int? Index { get; }
                    int SequenceStepIndex { get; }
                    int SequenceStepCount { get; }
                    int MeasurementId { get; }
                    Idi.MeasurementGraphStream Stream { get; }
                }

                /// <summary>
                /// Inherits IRequest, so an inspection can be answered through CreateResponse.
                /// </summary>
                public interface IPerformInspection : IMessage, IRequest
                {
                    int SequenceStepIndex { get; }
                    int SequenceStepCount { get; }
                    Idi.IEmptyInspection Inspection { get; }
                }

                public interface IRequest : IMessage
                {
                    Response CreateResponse(object payload);
                }

                public interface IAutoSequenceResult : IMessage
                {
                    Idi.SingleTest Test { get; }
                }
                /// <summary>
                /// Mirrors AutoSequencePause; Duration is InfiniteTimeSpan when the device sent no
                /// finite duration.
                /// </summary>
                public interface IAutoSequencePause : IMessage
                {
                    System.TimeSpan Duration { get; }
                    string Text { get; }
                    string Image { get; }
                    Idi.PauseTypeAutoSequenceCommandParameter.PauseType Type { get; }
                }
            }
        }
    }
}
