using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Extends the single-test worker with events tagged by sequence and step index, so a listener
    /// can place each step within the run.
    /// </summary>
    internal interface IBlackBoxAutoSequenceWorker<T1, T2> : IBlackBoxSingleTestWorker<T1>
    {
        event EventHandler<BlackBoxStepEndDecisionEventArgs> StepEndDecision;
        event EventHandler<BlackBoxPauseEventArgs> Pause;
        event EventHandler<BlackBoxResultEventArgs<(int sequenceIndex, int stepIndex, T2 result)>> Result;
        event EventHandler<BlackBoxEventArgs<(int sequenceIndex, int stepIndex, T2 step)>> TestStarted;
        event EventHandler<BlackBoxEventArgs<(int sequenceIndex, int stepIndex, T2 step)>> TestEnded;
    }
}
