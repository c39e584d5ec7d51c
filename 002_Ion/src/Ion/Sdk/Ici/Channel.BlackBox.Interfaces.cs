/*
 * Declares the contract for messages that carry the black-box channel they came from, and the
 * internal settings a black-box channel holds: two passwords and switches for which kinds of
 * updates are sent, with extra settings for auto-sequence and single-test runs.
 */
namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        public static partial class BlackBox
        {
            public interface IMessage
            {
                IBlackBoxChannelTaskSource Channel { get; }
            }

            /// <summary>
            /// Settable through this interface, which is how OpenAsync stores the passwords on a
            /// new channel.
            /// </summary>
            internal interface IConfiguration
            {
                string BlackBoxPassword { get; set; }
                string HighVoltagePassword { get; set; }
                bool SendIntermediateResults { get; set; }
                bool SendMeasuringStatuses { get; set; }
                bool SendMeasuringIcons { get; set; }
                bool SendActions { get; set; }
                bool TouchTestEnabled { get; set; }
            }

            internal interface IAutoSequenceConfiguration : IConfiguration
            {
                bool SaveToMemoryOrganizer { get; set; }
                bool SendStepInfo { get; set; }
            }

            internal interface ISingleTestConfiguration : IConfiguration
            {
                string ConfiguratorLocation { get; set; }
            }
        }
    }
}
