/*
 * Downloads an autotest group by opening the channel's file as a zip archive. Each file entry is
 * wrapped as a project resource, and the set is compiled into a group. The group is then renamed
 * to the name in the requested group info. A missing file or any failure during reading or
 * compiling surfaces as a communication exception.
 */
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Projects;

using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    internal class AtmpxDownloadAutotestGroupWorker : InstrumentChannelWorkerBase<IciAutoSequenceGroup>
    {
        private string filePath;
        private IciAutoSequenceGroupInfo autosequenceGroupInfo;
        private async Task<IciAutoSequenceGroup> DownloadAutotestGroup()
        {
            if (!File.Exists(filePath))
            {
                throw new InstrumentChannelCommunicationException(); 
            }
            try
            {
                using(var _stream = ZipFile.OpenRead(filePath))
                {
                    // Directory entries have an empty file name and are skipped: "tests/" is
                    // dropped, "tests/a.xml" is kept.
                    var _entries = new List<Ion.Sdk.Ici.Data.Projects.IciProjectResource>(_stream.Entries.Where(entry => !string.IsNullOrEmpty(Path.GetFileName(entry.FullName))).Select(entry => new IciProjectResource.ZipEntry(filePath, entry)));
                    // Compilation is awaited inside the using block, so the archive stays open
                    // while entries are read.
                    var _autoSequenceGroup = await AtmpxTranslator.CompileAsync(_entries);
                    // The requested name overrides whatever the compiler set, keeping it equal to
                    // the listed group name.
                    _autoSequenceGroup.Name = autosequenceGroupInfo.Name;
                    return _autoSequenceGroup;
                }
            }
            catch(Exception _ex)
            {
                // Also catches exceptions from opening the archive, such as a file that is not a
                // valid zip.
                throw new InstrumentChannelCommunicationException(_ex);
            }
        }

        protected override Task<IciAutoSequenceGroup> DoWork() => DownloadAutotestGroup();

        public AtmpxDownloadAutotestGroupWorker(string filePath, IciAutoSequenceGroupInfo autosequenceGroupInfo, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.filePath = filePath;
            this.autosequenceGroupInfo = autosequenceGroupInfo;
        }
    }
    
    
}
