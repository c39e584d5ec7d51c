/*
 * Creates zip entries whose paths use forward slashes and rejects null or empty names.
 */
namespace Ion.Sdk.Ici
{
    using System;
    using System.IO.Compression;

    public static class ZipArchiveExtensions
    {
        public static ZipArchiveEntry CreateEntryWithStandardizedPath(this ZipArchive archive, string entryName)
        {
            if (string.IsNullOrEmpty(entryName))
                throw new ArgumentNullException($"{nameof(entryName)} cannot be empty");

            // Backslashes become slashes, so "a\b.txt" is stored as "a/b.txt".
            return archive.CreateEntry(entryName.Replace('\\', '/'));
        }
    }
}
