/*
 * Describes a black-box worker that runs a single test. Start returns the result as T, and the
 * events carry transmission, requested keys and actions, errors, messages, commander events, icon
 * and measuring-status changes, action changes and the finished result.
 */
using System;

namespace Ion.Sdk.Ici
{
    internal interface IBlackBoxSingleTestWorker<T> : IBlackBoxWorker
    {
        event EventHandler Transmit;
        event EventHandler<BlackBoxRequestedKeysEvent> RequestedKeys;
        event EventHandler<BlackBoxRequestedActionsEvent> RequestedActions;
        event EventHandler<BlackBoxErrorEventArgs> Error;
        event EventHandler<BlackBoxMessageEventArgs> Message;
        event EventHandler<BlackBoxCommanderEventArgs> Commander;
        event EventHandler<BlackBoxFinishedEventArgs<T>> Finished;
        event EventHandler<BlackBoxIconChangedEventArgs> IconChanged;
        event EventHandler<BlackBoxMeasuringStatusChangedEventArgs> MeasuringStatusChanged;
        event EventHandler<BlackBoxActionsChangedEventArgs> ActionsChanged;

        T Start();
    }
}
