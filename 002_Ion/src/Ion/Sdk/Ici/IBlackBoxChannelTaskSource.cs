/*
 * Runs black-box work over a channel as tasks. Single tests and named auto-sequences run
 * asynchronously and finish with a test or a general status, while keys, actions and availability
 * requests are plain void calls. Instances must be disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici
{
    public interface IBlackBoxChannelTaskSource : IDisposable
    {
        Task<Ion.Sdk.Idi.SingleTest> StartAsync(Ion.Sdk.Idi.SingleTest test, Action onTimeoutAction = null, int timeout = 0, bool sendIntermediateResuls = false, bool touchTestEnabled = true, CancellationToken? cancellationToken = null);

        Task<Ion.Sdk.Ddr.GeneralStatus> StartAutoSequenceAsync(string name, Ion.Sdk.Idi.Region region, bool saveToMemoryOrganizer, bool sendIntermediateResults = false, CancellationToken? cancellationToken = null);

        Task WakeUpAsync();

        void SendKey(string key);

        void ExecuteAction(string action);

        void RequestAvailableKeys();

        void RequestAvailableActions();

        Task ResetAsync();
    }
}
