using System;
using System.IO;

internal static class StreamCopier
{
	/// <summary>
	/// Only forwards its arguments; what the returned bool means is decided by ProgressStreamCopier.
	/// </summary>
	public static bool CopyStream(Stream stream, long itemsCount, Stream destination, Func<bool> cancelRequested, Action<int> progress)
	{
		return ProgressStreamCopier.CopyStreamWithProgress(stream, itemsCount, destination, cancelRequested, progress);
	}
}
