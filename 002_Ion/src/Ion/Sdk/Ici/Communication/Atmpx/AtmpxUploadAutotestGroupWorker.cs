/*
 * Packs an auto-sequence group into a zip archive at a given path and returns the group's name.
 * Each constructor stores one form of the group. DoWork converts an IDI group to the ICI form when
 * it needs to, then turns the group into resources and streams each one into a temporary zip
 * beside the target. Finally it moves that zip onto the target path. Any failure is rethrown as
 * InstrumentChannelCommunicationException.
 */
using Ion.Sdk.Logging;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Communication;
using System.IO.Compression;
using Projects = Ion.Sdk.Ici.Data.Projects;

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    internal class AtmpxUploadAutotestGroupWorker : InstrumentChannelWorkerBase<string>
    {
        #region Constructor

        private string filePath;
        private Data.AutoSequences.IciAutoSequenceGroup iciGroup;
        private AutoSequenceGroup idiGroup;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AtmpxUploadAutotestGroupWorker(string filePath, Data.AutoSequences.IciAutoSequenceGroup project, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
            this.iciGroup = project ?? throw new ArgumentNullException(nameof(project));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AtmpxUploadAutotestGroupWorker(string filePath, AutoSequenceGroup group, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
            this.idiGroup = group ?? throw new ArgumentNullException(nameof(group));
        }

        #endregion Constructor

        /// <summary>
        /// Does the work.
        /// </summary>
        protected async override Task<string> DoWork()
        {
            // Only the IDI constructor leaves iciGroup null, and the converted group is cached
            // here so later calls skip the conversion.
            if (iciGroup is null)
                iciGroup = await idiGroup.ToObjectAsync<Data.AutoSequences.IciAutoSequenceGroup>();
            return await UploadAutotestGroupAsync(iciGroup);
        }

        private async Task<string> UploadAutotestGroupAsync(Data.AutoSequences.IciAutoSequenceGroup autosequenceGroup)
        {
            IEnumerable<Projects.IciProjectResource> groupResources = null;
            try
            {
                groupResources = await AtmpxTranslator.DecompileAsync(autosequenceGroup);
                // Example: a target of out/group.atmpx gives a temporary out/group.zip, which
                // later replaces the target.
                var filePath = Path.ChangeExtension(this.filePath, ".zip");
                // ZipArchiveMode.Create opens the file with CreateNew and throws if it already
                // exists, so any leftover temp file is removed first; File.Delete does nothing
                // when the file is absent.
                File.Delete(filePath);

                using var zip = ZipFile.Open(filePath, ZipArchiveMode.Create);

                foreach (var resource in groupResources)
                {
                    var entry = zip.CreateEntryWithStandardizedPath(Path.Combine(resource.RelativePath, resource.Name));
                    using var entryStream = entry.Open();
                    
                    var resourceBytes = await resource.ReadAsync();
                    using var resourceStream = new MemoryStream(resourceBytes);
                    // The copy reports progress and checks for cancellation through the base-class
                    // callbacks; a false result goes to HandlePossibleCancelRequest.
                    if (!AtmpxTools.CopyFile(resourceStream, resourceBytes.Length, entryStream, ShouldCancel, ReportProgress)) { HandlePossibleCancelRequest(); }
                }

                // Disposing here writes the archive's central directory and releases the file so
                // that it can be moved; the using disposal at the end of the block has nothing
                // left to do.
                zip.Dispose();

                if (File.Exists(filePath))
                {
                    // File.Move throws if the destination exists, so the target is deleted first.
                    File.Delete(this.filePath);
                    File.Move(filePath, this.filePath);
                }

                return autosequenceGroup.Name;
            }
            catch (Exception ex)
            {
                throw new InstrumentChannelCommunicationException(ex);
            }
        }
    }
}
