/*
 * Common controls for a black-box worker: start it with an optional cancellation token, check
 * IsStarted, cancel it, and exchange keys, actions, message replies, inspection responses and
 * wake-up calls.
 */
using System.Threading;

namespace Ion.Sdk.Ici
{
    public interface IBlackBoxWorker
    {
        void StartAsync(CancellationToken? cancellationToken = null);

        bool IsStarted { get; }

        void Cancel();

        void RequestAvailableActions();

        void ExecuteAction(string actionName);

        void RequestAvailableKeys();

        void SendKey(string keyName);

        void ReplyToMessage(BlackBoxMessage message, string text);

        void ReplyToMessage(BlackBoxMessage message, BlackBoxMessageButtons button);

        void Send(Channel.BlackBox.Message.Response<Ion.Sdk.Idi.IInspection> response);

        void WakeUp();
    }
}
