using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when an operation in which an ici worker is already performing
    /// another operation is called again.
    /// </summary>
    internal class WorkerAlreadyInProgressException : Exception
    {
        internal WorkerAlreadyInProgressException() : base("This operation is already in progress.") { }
    }
}
