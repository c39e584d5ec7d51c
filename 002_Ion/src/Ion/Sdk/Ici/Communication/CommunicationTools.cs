/*
 * Copies exactly inputLength bytes from one stream to another in 1024-byte chunks, polling an
 * optional cancel callback and reporting percent progress before each chunk. It returns false on
 * cancel and true once every byte is written, and throws IOException if the input ends early.
 */
using Ion.Sdk.Ipp;
using System;
using System.IO;

namespace Ion.Sdk.Ici.Communication
{
    internal static class CommunicationTools
    {
        /// <summary>
        /// Example with 2500 bytes: progress 0, 40, 81, then 100 before returning true. Cancel is
        /// checked before each report, so it can still win after the last write. A length of zero
        /// reports 100 and returns without reading.
        /// </summary>
        public static bool CopyFile(Stream inputStream, long inputLength, Stream outputStream, Func<bool> shouldCancelMethod, Action<int> reportProgressMethod)
        {
            long totalLength = inputLength;
            long currentPosition = 0;
            int readLength = 0;

            byte[] buffer = new byte[1024];

            while(true)
            {
                if(shouldCancelMethod != null)
                {
                    if(shouldCancelMethod())
                        return false;
                }
                if(reportProgressMethod != null)
                    reportProgressMethod(totalLength == 0 ? 100 : (int)(100.0 * currentPosition / totalLength));
                if(currentPosition == totalLength)
                    return true;

                // Reads never ask for more than the remaining count, so any extra input data stays
                // unread.
                readLength = inputStream.Read(buffer, 0, (int)Math.Min(buffer.Length, totalLength - currentPosition));
                currentPosition += readLength;
                if(readLength == 0)
                {
                    if(currentPosition == totalLength)
                        continue;
                    throw new IOException("Missing bytes!");
                }
                else
                    outputStream.Write(buffer, 0, readLength);
            }
        }
    }
}
