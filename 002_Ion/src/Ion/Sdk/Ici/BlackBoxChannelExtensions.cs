/*
 * Adds Stop, which sends the predefined StopTest action but returns early when the channel is a
 * BlackBoxChannelTaskSource that is not yet started.
 */
namespace Ion.Sdk.Ici
{
    public static class BlackBoxChannelExtensions
    {
        public static void Stop(this IBlackBoxChannelTaskSource channel)
        {
            if (channel is BlackBoxChannelTaskSource c && !c.IsStarted) return;
            channel.ExecuteAction(BlackBox.Predefined.Actions.StopTest);
        }
    }
}
