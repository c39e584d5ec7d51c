using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when an operation in which an ici worker 
    /// is asynchronously performing an operation is canceled. 
    /// <para>This exception indicates an Ion Sdk Ici worker will need to be restarted
    /// to continue communication with the instrument channel.</para>
    /// </summary>
    internal class WorkerProgressCanceledException : Exception
    {
        internal WorkerProgressCanceledException()
            : base("Communication to an instrument channel canceled.")
        { }
    }
}
