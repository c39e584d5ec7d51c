using System;
using System.IO;

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    /// <summary>
    /// Contains various top level functions for the ATMPX instrument channel.
    /// </summary>
    internal static class AtmpxTools
    {
        /// <summary>
        /// Attempts to read from the input stream and write to the output stream until
        /// the length is exhausted.
        /// </summary>
        public static bool CopyFile(Stream inputStream, long inputLength, Stream outputStream,
            Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            // The result and callback behaviour come from ProgressStreamCopier unchanged; this method
            // adds no checks of its own for null streams, a null callback or a negative length.
            return ProgressStreamCopier.CopyStreamWithProgress(inputStream, inputLength, outputStream,
                shouldCancelMethod, reportProgressMethod);
        }
    }
}
