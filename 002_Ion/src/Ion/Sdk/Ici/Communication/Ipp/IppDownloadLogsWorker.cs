/*
 * Fetches the instrument's log files and packs them into one zip. DoWork picks a target directory,
 * using a fresh temp directory when none was given. It downloads the instrument's config
 * directory, keeping only the names in logFiles. PackageFiles then zips the matching top-level
 * files and deletes them. The result is the zip path, or an empty string when no log file arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ion.Sdk.Ipp;
using System.IO;
using System.IO.Compression;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    class IppDownloadLogsWorker : IppInstrumentChannelWorkerBase<string>
    {
        readonly IppConnection ippConnection;
        const string ConfigDir = "__MOS__\\config";

        /// <summary>
        /// Case-insensitive set of file names used twice: as the download filter and as the packing
        /// filter.
        /// </summary>
        static readonly HashSet<string> logFiles = new HashSet<string>(new[] { "mu_log.txt", "ivLog.txt" }, StringComparer.InvariantCultureIgnoreCase);

        string targetDir;

        public IppDownloadLogsWorker(string targetDir, IppConnection ippConnection, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.targetDir = targetDir;
        }

        protected override async System.Threading.Tasks.Task<string> DoWork()
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) =>
            {
                // The chosen temp directory is stored back in the field, so later runs of this
                // worker reuse it.
                if(string.IsNullOrEmpty(targetDir)) targetDir = GetTempDir();

                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);
                OpenDownloadUploadMenu(ippConnection);

                IppCommandResult<bool> result = IppTools.DownloadDirectory(ippConnection, ConfigDir, targetDir, ShouldCancel, ReportProgress, file => logFiles.Contains(Path.GetFileName(file)));
                if (result.WasError) throw new InstrumentChannelCommunicationException($"Failed to download log files (ERROR {result.ErrorNumber}).");
                if (result.WasCanceled) HandlePossibleCancelRequest();

                // The name carries the current local date as eight digits for year, month and day,
                // so a second run on the same day into the same directory overwrites the earlier
                // zip through FileMode.Create.
                string zipPath = PackageFiles(targetDir, $"log_data_{DateTime.Now:yyyyMMdd}.zip");

                return zipPath;
            });
        }

        static string GetTempDir()
        {
            // Uses the name of a new temp file, without its extension, as a directory name under
            // the temp path, and draws again while that directory already exists.
            var temp = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));

            // will regenerate if the directory already exists
            while (Directory.Exists(temp))
            {
                temp = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
            }

            return temp;
        }

        static string PackageFiles(string directoryPath, string zipFilename)
        {
            // Enumerates only top-level log files, and does it before the zip is created, so the zip
            // is not packed into itself.
            var files = Directory.EnumerateFiles(directoryPath).Where(f => logFiles.Contains(Path.GetFileName(f))).ToList();

            if (!files.Any()) return string.Empty;

            var zipPath = Path.Combine(directoryPath, zipFilename);

            using (var zipToOpen = new FileStream(zipPath, FileMode.Create))
            {
                using (var archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                {
                    foreach (var file in files)
                    {
                        var entry = archive.CreateEntry(Path.GetFileName(file));
                        using (var entryStream = entry.Open())
                        {
                            using (var sourceStream = new FileStream(file, FileMode.Open))
                            {
                                sourceStream.CopyTo(entryStream);
                            }
                        }
                        // Clean up source files
                        File.Delete(file);
                    }
                }
            }

            return zipPath;
        }
    }
}
