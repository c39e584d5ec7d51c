/*
 * Describes a black-box worker that raises events while it runs: start, requested keys and
 * actions, errors, messages, commander, icon, measuring status and action changes. It also reports
 * its typed outcome in two ways, through the Finished event arguments and through GetResultAsync.
 */
using System;
using System.Threading.Tasks;
using Ion.Sdk.Ici;

internal interface IBlackBoxResultWorker<TResult> : IBlackBoxWorker
{
    event EventHandler Started;
    event EventHandler<BlackBoxRequestedKeysEvent> KeysRequested;
    event EventHandler<BlackBoxRequestedActionsEvent> ActionsRequested;
    event EventHandler<BlackBoxErrorEventArgs> ErrorOccurred;
    event EventHandler<BlackBoxMessageEventArgs> MessageReceived;
    event EventHandler<BlackBoxCommanderEventArgs> CommanderChanged;
    event EventHandler<BlackBoxFinishedEventArgs<TResult>> Finished;
    event EventHandler<BlackBoxIconChangedEventArgs> IconChanged;
    event EventHandler<BlackBoxMeasuringStatusChangedEventArgs> MeasuringStatusChanged;
    event EventHandler<BlackBoxActionsChangedEventArgs> ActionsChanged;

    Task<TResult> GetResultAsync();
}
