using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Extends the single-test worker with events tagged by step index and step count, so a listener
    /// can place each step within the run.
    /// </summary>
    internal interface IBlackBoxAutoSequenceWorker<T1, T2> : IBlackBoxSingleTestWorker<T1>
    {
        event EventHandler<BlackBoxStepEndDecisionEventArgs> StepEndDecision;
        event EventHandler<BlackBoxPauseEventArgs> Pause;
        event EventHandler<BlackBoxResultEventArgs<(int stepIndex, int stepCount, T2 singleTest)>> Result;
        event EventHandler<BlackBoxEventArgs<(int stepIndex, int stepCount, T2 singleTest)>> TestStarted;
        event EventHandler<BlackBoxEventArgs<(int stepIndex, int stepCount, T2 singleTest)>> TestEnded;
    }
}
