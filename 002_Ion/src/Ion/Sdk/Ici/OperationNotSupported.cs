using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception thrown when an operation is not supported on a particular device type.
    /// </summary>
    internal class OperationNotSupported : Exception
    {
        internal OperationNotSupported(string message)
            : base(message)
        { }
    }
}
