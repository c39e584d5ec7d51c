using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when an operation is attempting to be canceled
    /// and there is nothing running an ici worker to cancel.
    /// </summary>
    internal class WorkerNotInProgressException : Exception
    {
        internal WorkerNotInProgressException() : base("There is no operation in progress to cancel.") { }
    }
}
