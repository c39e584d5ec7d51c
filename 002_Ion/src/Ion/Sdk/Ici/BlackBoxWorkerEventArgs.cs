/*
 * Defines the immutable payloads black-box workers pass to listeners and the exceptions their
 * sessions end with; every value is set once in a constructor and exposed only through getters.
 * BlackBoxWorker builds a BlackBoxFinishedEventArgs after each session, and RunSession checks
 * BlackBoxOperationErrorException.Error to decide whether the black box is disabled afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ici
{
    // The event arguments, results and exceptions the black-box workers raise (named by the workers and the channel task source).

    internal class BlackBoxErrorEventArgs : EventArgs
    {
        public int ErrorNumber { get; }
        public string Description { get; }

        public BlackBoxErrorEventArgs(int errorNumber, string description)
        {
            ErrorNumber = errorNumber;
            Description = description;
        }
    }

    internal class BlackBoxMessageEventArgs : EventArgs
    {
        public BlackBoxMessage Message { get; }

        public BlackBoxMessageEventArgs(BlackBoxMessage message) => Message = message;
    }

    internal class BlackBoxRequestedKeysEvent : EventArgs
    {
        public IEnumerable<string> Keys { get; }

        /// <summary>
        /// Copies the keys into a list at once, so a lazy or later-changed source cannot change
        /// what listeners see; a null source throws.
        /// </summary>
        public BlackBoxRequestedKeysEvent(IEnumerable<string> keys) => Keys = keys.ToList();
    }

    internal class BlackBoxRequestedActionsEvent : EventArgs
    {
        public IEnumerable<string> Actions { get; }

        /// <summary>
        /// Copied the same way as the requested keys, with the same rule for a null source.
        /// </summary>
        public BlackBoxRequestedActionsEvent(IEnumerable<string> actions) => Actions = actions.ToList();
    }

    /// <summary>
    /// After a cancellation Exception is null, because BlackBoxWorker drops the error once
    /// IsCanceled is set. Result is then default(T) unless the run had already returned.
    /// </summary>
    internal class BlackBoxFinishedEventArgs<T> : EventArgs
    {
        public T Result { get; }
        public Exception Exception { get; }
        public bool WasCanceled { get; }

        public BlackBoxFinishedEventArgs(T result, Exception exception, bool wasCanceled)
        {
            Result = result;
            Exception = exception;
            WasCanceled = wasCanceled;
        }
    }

    internal class BlackBoxResultEventArgs<T> : EventArgs
    {
        public T Payload { get; }

        public BlackBoxResultEventArgs(T payload) => Payload = payload;
    }

    internal class BlackBoxStepEndDecisionEventArgs : EventArgs
    {
    }

    internal sealed class BlackBoxAutoSequenceResult<T>
    {
        public GeneralStatus Status { get; }
        public ApplianceInfo Appliance { get; }

        public BlackBoxAutoSequenceResult(GeneralStatus status, ApplianceInfo appliance)
        {
            Status = status;
            Appliance = appliance;
        }
    }

    /// <summary>
    /// The appliance an auto sequence ran on, as the instrument reports it (APPLIANCE_INFO).
    /// </summary>
    public sealed class ApplianceInfo
    {
        public string Tsn { get; }
        public string Version { get; }
        public int Plaid { get; }

        public ApplianceInfo(string tsn, string version, int plaid)
        {
            Tsn = tsn;
            Version = version;
            Plaid = plaid;
        }
    }

    public class BlackBoxOperationErrorException : Exception
    {
        public int Error { get; }

        public BlackBoxOperationErrorException(string message) : base(message)
        {
        }

        /// <summary>
        /// Appends the error and any comment to the message: "Reset failed" with error 15 and
        /// comment "busy" gives "Reset failed (15: busy)", and with no comment gives "Reset failed
        /// (15)". The one-argument constructor leaves Error at 0.
        /// </summary>
        public BlackBoxOperationErrorException(string message, int error, string comment)
            : base(string.IsNullOrEmpty(comment) ? $"{message} ({error})" : $"{message} ({error}: {comment})")
        {
            Error = error;
        }
    }

    public class BlackBoxOperationCanceledException : OperationCanceledException
    {
    }

    public class BlackBoxWorkerNotStartedException : InvalidOperationException
    {
    }
}
