using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when a CRC data integrity
    /// check fails when attemping to download an analysis program. 
    /// </summary>
    internal class CrcMismatchException : Exception
    {
        internal CrcMismatchException() : base("CRC mismatch while writting data.") { }
    }
}
