/*
 * Downloads an autotest group from the instrument and compiles it into an IciAutoSequenceGroup.
 * Inside one IPP communication scope it checks the license, opens the download/upload menu and
 * empties the export area. It then has the instrument convert the group to XML under the export
 * path, lists the produced files, pulls each into memory and hands them all to
 * AtmpxTranslator.Compile. Progress is split in halves: the conversion fills 0 to 50 and the
 * downloads fill 50 to 100, weighted by byte size through totalSize, currentSize and newSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;
using Ion.Sdk.Logging;
using System.IO;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    class IppDownloadAutotestGroupWorker : IppInstrumentChannelWorkerBase<IciAutoSequenceGroup>
    {
        IppConnection ippConnection;
        IciAutoSequenceGroupInfo autosequenceGroupInfo;

        /// <summary>
        /// Byte counters for the download half: totalSize is the sum of all listed file sizes,
        /// currentSize the bytes of files already finished, and newSize the size of the file now
        /// downloading. ReportProgress2 reads them, so each must be set before the download it
        /// describes.
        /// </summary>
        long totalSize;
        long currentSize;
        long newSize;

        public IppDownloadAutotestGroupWorker(IppConnection ippConnection, IciAutoSequenceGroupInfo autotesGroupInfo, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.autosequenceGroupInfo = autotesGroupInfo;
        }

        void ReportProgress1(int percentage)
        {
            ReportProgress(percentage / 2);
        }
        void ReportProgress2(int percentage)
        {
            // Maps a per-file percentage onto 50 to 100 by overall bytes. Example: totalSize 1000,
            // currentSize 400, newSize 200 and percentage 50 give 50*200/100 = 100; plus 400 is
            // 500; times 100 over 1000 is 50; halved to 25; reported as 75.
            ReportProgress(50 + (int)(100 * ((percentage * newSize / 100) + currentSize) / totalSize) / 2);
        }

        IciAutoSequenceGroup DownloadAutotestGroup()
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) =>
            {
                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);
                OpenDownloadUploadMenu(ippConnection);

                string to = Path.Combine(IppUtility.Paths.EXPORT_PROJECT_PATH, autosequenceGroupInfo.Name);

                // Only cancellation is checked after this delete; an error from it does not stop
                // the download.
                IppCommandResult<bool> result = IppTools.DeleteDirectoryAll(ippConnection, IppUtility.Paths.EXPORT_PROJECT_PATH, ShouldCancel);
                if (result.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                IppCommandResult<string> result1 = IppTools.ConvertAutotestGroupToXml(ippConnection, autosequenceGroupInfo.Name, to, ShouldCancel, ReportProgress1);

                if(result1.WasError)
                {
                    throw new InstrumentChannelCommunicationException();
                }
                if (result1.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }
                string path = result1.Value;
                ReportProgress(50);

                IppCommandResult<IEnumerable<IppFileInfo>> result2 = IppTools.GetFileList(ippConnection, path, true, ShouldCancel);
                if (result2.WasError)
                {
                    throw new InstrumentChannelCommunicationException();
                }
                if (result2.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }
                totalSize = result2.Value.Where((fi) => fi.FileType == IppFileType.File).Sum((fi) => fi.Size);
                currentSize = 0;

                List<IciProjectResource> resources = new List<IciProjectResource>();
                foreach (var fi in result2.Value)
                {
                    // Strips the conversion target prefix and leading backslashes, so a file at
                    // the target's sub\a.xml becomes the resource path sub\a.xml.
                    string relativePath = fi.Path.Replace(to, "").TrimStart('\\');
                    if (fi.FileType == IppFileType.File)
                    {
                        newSize = fi.Size;
                        using (MemoryStream ms = new MemoryStream((int)newSize))
                        {
                            IppCommandResult<bool> result3 = IppTools.DownloadFile(ippConnection, fi, ms, ShouldCancel, ReportProgress2);
                            currentSize = currentSize + newSize;
                            if (result3.WasError)
                            {
                                throw new InstrumentChannelCommunicationException();
                            }
                            if (result3.WasCanceled)
                            {
                                HandlePossibleCancelRequest();
                            }
                            resources.Add(new IciProjectResource.Buffer(fi.Name, relativePath, ms.ToArray()));
                        }
                    }
                }
                var result4 = AtmpxTranslator.Compile(resources);
                // The compiled group takes its name from autosequenceGroupInfo, not from anything
                // in the downloaded files.
                result4.Name = autosequenceGroupInfo.Name;
                ReportProgress(100);
                return result4;
            });
        }

        protected override async System.Threading.Tasks.Task<IciAutoSequenceGroup> DoWork()
        {
            return DownloadAutotestGroup();
        }
    }
}
