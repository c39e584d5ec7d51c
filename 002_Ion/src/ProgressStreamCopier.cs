using System;
using System.IO;
using System.Reactive;
using JetBrains.Annotations;

internal static class ProgressStreamCopier
{
    /// <summary>
    /// Copies <see cref="Stream"/> object to <see cref="Stream"/> object stated. <c>inStream</c> will be read from current position and incremented by <paramref name="length"/> number of bytes.
    /// </summary>
    /// <param name="inStream">stream to read from</param>
    /// <param name="length">number of bytes to copy</param>
    /// <param name="outStream">stream to write to</param>
    /// <param name="isCanceled">callback on each block copied; if returns <c>true</c> process will abort</param>
    /// <param name="onProgress">progress indication callback on each block copied; returns percentage read so far</param>
    /// <returns>indication of actual completion: <c>true</c> - fully completed; <c>false</c> - aborted mid-process</returns>
    /// <exception cref="IOException"/>
    /// <exception cref="ArgumentException"/>
    /// <exception cref="NotSupportedException"/>
    public static bool CopyStreamWithProgress ( [NotNull]  Stream   inStream,
                                                long                length,
                                                [NotNull]  Stream   outStream,
                                                [CanBeNull] Func<bool> isCanceled,
                                                [CanBeNull] Action<int> onProgress)
    {
        long totalLength = length;
        long totalRead = 0L;
        int actualLength = 0;
        byte[] buffer = new byte [1024];
        while (true)
        {
            if (isCanceled != null && isCanceled ())
            {
                return false;
            }
            onProgress?.Invoke (totalLength == 0 ? 100 : (int) (100d * totalRead / totalLength));
            if (totalRead == totalLength)
            {
                return true;
            }
            actualLength = inStream.Read (buffer, 0, (int) Math.Min (buffer.Length, totalLength - totalRead));
            totalRead += actualLength;
            if (actualLength == 0)
            {
                if (totalRead == totalLength)
                {
                    continue;
                }
                throw new IOException ("This should not happen: File length got shorter");
            }
            outStream.Write (buffer, 0, actualLength);
        }
    }
}
