/*
 * Adds step-level events to the result worker: step-end decisions and pauses, plus results,
 * progress and notifications that each carry an (int, int, TStep) tuple.
 */
using System;
using Ion.Sdk.Ici;

internal interface IBlackBoxStepWorker<TResult, TStep> : IBlackBoxResultWorker<TResult>, IBlackBoxWorker
{
    event EventHandler<BlackBoxStepEndDecisionEventArgs> StepEndDecided;
    event EventHandler<BlackBoxPauseEventArgs> Paused;
    event EventHandler<BlackBoxResultEventArgs<(int, int, TStep)>> ResultReceived;
    event EventHandler<BlackBoxEventArgs<(int, int, TStep)>> Progressed;
    event EventHandler<BlackBoxEventArgs<(int, int, TStep)>> Notified;
}
