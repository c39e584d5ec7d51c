/*
 * Downloads a project from an instrument over an IPP connection, using one of two transfer
 * strategies. Create reads the instrument info and the configured transfer mode, then returns
 * either the Xml worker or the Binary worker. The Xml worker has the instrument convert the
 * project to XML and pulls each file into memory. The Binary worker copies the raw .bin and .xml
 * files into a local temp folder and converts them on the host. DoWork, shared by both, checks the
 * license and opens the download/upload menu before calling the subclass's DownloadProject. The
 * size fields hold progress state that a subclass sets before its progress callbacks read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Log;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Interop.Api;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    /// <summary>
    /// The result is the compiled IciProject; each subclass supplies only DownloadProject.
    /// </summary>
    internal abstract class IppDownloadProjectWorker : IppInstrumentChannelWorkerBase<IciProject>
    {
        private IppConnection ippConnection;
        private IciProjectInfo projectInfo;
        /// <summary>
        /// Total bytes of all files to transfer, used as the denominator in ReportProgress2.
        /// </summary>
        private long totalSize;
        /// <summary>
        /// Bytes of files already finished. It is added after each file, so callbacks during a file
        /// see only the earlier files.
        /// </summary>
        private long currentSize;
        /// <summary>
        /// Size of the file being transferred; ReportProgress2 scales that file's own percentage by
        /// it.
        /// </summary>
        private long newSize;

        protected IppDownloadProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.projectInfo = projectInfo;
        }

        /// <summary>
        /// The method has no await, so it runs synchronously and returns an already completed task.
        /// The license check and opening the menu come before DownloadProject, all inside the one
        /// UseIppCommunication call.
        /// </summary>
        protected override async System.Threading.Tasks.Task<IciProject> DoWork()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);
                OpenDownloadUploadMenu(ippConnection);

                return DownloadProject(ippConnection);
            });
        }

        protected abstract IciProject DownloadProject(IppConnection connection);

        /// <summary>
        /// Maps the instrument's conversion progress of 0-100 onto the first half of the overall
        /// progress. For example, 60 becomes 30, and integer division drops any remainder.
        /// </summary>
        private void ReportProgress1(int percentage)
        {
            ReportProgress(percentage / 2);
        }

        /// <summary>
        /// Maps one file's download percentage onto the second half of the progress, weighted by
        /// that file's share of totalSize. Example: totalSize 1000, currentSize 600, newSize 200
        /// and percentage 50 give 50*200/100 + 600 = 700, then 100*700/1000 = 70, halved to 35 and
        /// reported as 85.
        /// </summary>
        private void ReportProgress2(int percentage)
        {
            ReportProgress(50 + (int)(100 * (percentage * newSize / 100 + currentSize) / totalSize) / 2);
        }

        /// <summary>
        /// Chooses the worker subclass from the protocol version, the BINFORMAT property and the
        /// configured transfer mode. The info query passes a predicate that never cancels and a
        /// no-op cancel handler, so it cannot be interrupted. An error becomes a communication
        /// exception that carries the error number.
        /// </summary>
        public static IppDownloadProjectWorker Create(IppConnection connection, IciProjectInfo projectInfo, InstrumentChannel channel)
        {
            var info = IppTools.GetInstrumentInfo(connection, () => false, _ => { });

            if (info.WasError)
                throw new InstrumentChannelCommunicationException($"ERROR {info.ErrorNumber}");

            var instrumentInfo = info.Value;
            var protocolVersion = GetProtocolVersion(instrumentInfo);
            // Any mode other than Auto or Bin falls through to the XML worker at the end.
            switch (Channel.Settings.DataTransferMode)
            {
                // Protocol versions below 1.6 go straight to XML. A null version compares as false
                // here (lifted comparison), so it does not force XML and goes on to the BINFORMAT
                // check.
                case TransferMode.Auto:
                    // when transfer mode is "Auto" we first make a connection to determine what is the last supported .bin format by the instrument
                    if (protocolVersion?.CompareTo(VersionInfo.Parse("1.6")) < 0)
                        return new Xml(connection, projectInfo, channel);

                    // Binary is used only when BINFORMAT parses as a byte and XmlConvert can
                    // convert that format. If the property is missing, the value is null, TryParse
                    // fails and XML is used.
                    if (byte.TryParse(instrumentInfo.GetProperty(InstrumentInfoProperty.BINFORMAT)?.Value, out var instrumentBinFormatVersion)
                        && XmlConvert.CanConvertToXml(instrumentBinFormatVersion))
                    {
                        return new Binary(connection, projectInfo, channel, instrumentBinFormatVersion);
                    }

                    return new Xml(connection, projectInfo, channel);
                // Bin mode never falls back to XML: it needs protocol 1.6 or later and a
                // convertible BINFORMAT, and otherwise throws. A null protocol version fails the
                // >= test and also throws.
                case TransferMode.Bin:
                    if (protocolVersion?.CompareTo(VersionInfo.Parse("1.6")) >= 0)
                    {
                        if (byte.TryParse(instrumentInfo.GetProperty(InstrumentInfoProperty.BINFORMAT)?.Value, out var v1)
                            && XmlConvert.CanConvertToXml(v1))
                        {
                            return new Binary(connection, projectInfo, channel, v1);
                        }
                    }
                    throw new InstrumentChannelCommunicationException("Binary data transfer not supported. Use XML transfer mode instead.");
            }

            return new Xml(connection, projectInfo, channel);
        }

        private sealed class Xml : IppDownloadProjectWorker
        {
            public Xml(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel) : base(ippConnection, projectInfo, instrumentChannel)
            {
            }

            /// <summary>
            /// Conversion on the instrument fills progress 0-50 through ReportProgress1. The file
            /// downloads then fill 50-100 through ReportProgress2.
            /// </summary>
            protected override IciProject DownloadProject(IppConnection ippConnection)
            {
                // The project's export folder on the instrument; this text is later removed from
                // each listed file path.
                var projectTempPath = Path.Combine(
                    IppUtility.Paths.EXPORT_PROJECT_PATH,
                    projectInfo.Name);

                // delete directories remaining on the instrument
                var deleteResult = IppTools.DeleteDirectoryAll(ippConnection,
                    IppUtility.Paths.EXPORT_PROJECT_PATH,
                    ShouldCancel);

                // A canceled delete is handed to HandlePossibleCancelRequest before the conversion
                // starts.
                if (deleteResult.WasCanceled)
                    HandlePossibleCancelRequest();

                // The instrument writes the XML for projectInfo.FullPath and returns the path it
                // used, and that path is what gets listed.
                var convertResult = IppTools.ConvertProjectToXml(ippConnection,
                    projectInfo.FullPath,
                    projectTempPath,
                    ShouldCancel,
                    ReportProgress1);

                if (convertResult.WasError)
                    throw new InstrumentChannelCommunicationException();

                if (convertResult.WasCanceled)
                    HandlePossibleCancelRequest();

                var xmlProjectTempPath = convertResult.Value;
                // Set to exactly 50 so the download stage starts from the midpoint, whatever the
                // conversion last reported.
                ReportProgress(50);

                var fileList = IppTools.GetFileList(ippConnection, xmlProjectTempPath,
                    true,
                    ShouldCancel);
                if (fileList.WasError)
                    throw new InstrumentChannelCommunicationException();

                if (fileList.WasCanceled)
                    HandlePossibleCancelRequest();

                // Only File entries count toward the total, and the loop below also skips
                // directory entries.
                totalSize = fileList.Value
                    .Where(fi => fi.FileType == IppFileType.File)
                    .Sum(fi => fi.Size);
                // Reset before the downloads so that ReportProgress2 starts at 50.
                currentSize = 0;
                var projectResources = new List<IciProjectResource>();
                foreach (var fileInfo in fileList.Value)
                {
                    // String.Replace removes every occurrence of projectTempPath from the
                    // instrument path to form the resource path.
                    var file = fileInfo.Path.Replace(projectTempPath, "");

                    if (fileInfo.FileType == IppFileType.File)
                    {
                        newSize = fileInfo.Size;
                        // The capacity is preset to the reported size, cast to int, so the buffer
                        // normally does not need to grow.
                        using (var target = new MemoryStream((int) newSize))
                        {
                            var downloadResult = IppTools.DownloadFile(ippConnection,
                                fileInfo,
                                target,
                                ShouldCancel,
                                ReportProgress2);

                            // Added only after DownloadFile returns, so callbacks during this file
                            // count the earlier files plus this file's share.
                            currentSize += newSize;

                            if (downloadResult.WasError)
                                throw new InstrumentChannelCommunicationException();

                            if (downloadResult.WasCanceled)
                                HandlePossibleCancelRequest();

                            // Each resource keeps the file name, the trimmed path and the byte
                            // array returned by ToArray.
                            projectResources.Add(new IciProjectResource.Buffer(fileInfo.Name,
                                file,
                                target.ToArray()));
                        }
                    }
                }

                // IppTranslator builds the project from all the buffers; the name is then set from
                // projectInfo.
                var project = IppTranslator.Compile(projectResources);
                project.Name = projectInfo.Name;
                ReportProgress(100);

                return project;
            }
        }

        private sealed class Binary : IppDownloadProjectWorker
        {
            /// <summary>
            /// The BINFORMAT version read in Create, passed to XmlConvert.BinToXml.
            /// </summary>
            private readonly byte instrumentBinFormatVersion;

            public Binary(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel, byte instrumentBinFormatVersion) : base(ippConnection, projectInfo, instrumentChannel)
            {
                this.instrumentBinFormatVersion = instrumentBinFormatVersion;
            }

            /// <summary>
            /// Files pass through two local temp folders: downloaded .bin/.xml files go to
            /// binSourceDir, and XmlConvert writes XML into xmlTargetDir, which is then compiled.
            /// Download progress goes straight to ReportProgress over 0-100.
            /// </summary>
            protected override IciProject DownloadProject(IppConnection ippConnection)
            {
                // Set only when the compiled log reports a pages error, and then it keeps
                // binSourceDir from being deleted.
                bool hasCorruptedInstrumentBin = false;
                IciProject project = null;
                var binSourceDir = GetTempDir();
                // A temp folder is assigned only after the download step, and the finally block
                // uses this variable either way.
                var xmlTargetDir = string.Empty;

                try
                {
                    //
                    // prepare
                    //
                    var prepareResult = IppTools.ProjectPrepare(ippConnection, projectInfo.Name, ShouldCancel);
                    // A prepare error stops the download with the instrument's error number.
                    if (prepareResult.WasError)
                        throw new InstrumentChannelCommunicationException($"Failed to prepare project for download (ERROR {prepareResult.ErrorNumber}).");
                
                    //
                    // download
                    //
                    var filter = new Func<string, bool>(file => file.EndsWith(".bin", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                    // Only files ending in .bin or .xml, compared case-insensitively, are copied
                    // from the project's instrument path into binSourceDir.
                    var downloadResult = IppTools.DownloadDirectory(ippConnection, projectInfo.FullPath, binSourceDir, ShouldCancel, ReportProgress, filter);
                    if (downloadResult.WasError)
                        throw new InstrumentChannelCommunicationException($"Failed to download project directory (ERROR {downloadResult.ErrorNumber}).");

                    if (downloadResult.WasCanceled)
                        HandlePossibleCancelRequest();
                
                    //
                    // convert binary data to xml
                    //
                    xmlTargetDir = GetTempDir();
                    // Converts on the host according to instrumentBinFormatVersion, writing into
                    // the second temp folder.
                    XmlConvert.BinToXml(binSourceDir, xmlTargetDir, instrumentBinFormatVersion, null);

                    // Directory.EnumerateFiles without a search option lists only the top level of
                    // xmlTargetDir.
                    var xmlFiles = Directory.EnumerateFiles(xmlTargetDir).Select(file => new FileInfo(file)).ToList();
                    // The size fields are kept in step with the files as they are read, as in the
                    // Xml worker.
                    totalSize = xmlFiles.Sum(c => c.Length);
                    currentSize = 0;

                    var projectResources = new List<IciProjectResource>();
                    foreach (var xmlFile in xmlFiles)
                    {
                        newSize = xmlFile.Length;
                        // Removes the temp folder path, leaving the file's path relative to
                        // xmlTargetDir.
                        var file = xmlFile.FullName.Replace(xmlTargetDir, "");
                        var data = File.ReadAllBytes(xmlFile.FullName);
                        currentSize += newSize;
                        projectResources.Add(new IciProjectResource.Buffer(xmlFile.Name, file, data));
                    }

                    project = IppTranslator.Compile(projectResources);
                    project.Name = projectInfo.Name;

                    // check if the project has corrupt data
                    if (project.Log.Any(m => m.IsPagesError()))
                    {
                        // The folder path is logged under type CorruptBinPath so the downloaded
                        // .bin files can be found; the folder is then kept on disk.
                        project.Log.Add(new IciLogMessage
                        {
                            Type = "CorruptBinPath",
                            Text = binSourceDir
                        });
                        hasCorruptedInstrumentBin = true;
                    }
                }
                finally
                {
                    // If a debugger is attached, it receives both folders before cleanup, also
                    // while an exception is propagating.
                    Channel.Debugger?.Emmit(new DirectoryInfo(binSourceDir), "DownloadProjectWorker.Binary.BinSourceDir");
                    Channel.Debugger?.Emmit(new DirectoryInfo(xmlTargetDir), "DownloadProjectWorker.Binary.XmlTargetDir");
                    // binSourceDir is kept only when corrupt data was found; xmlTargetDir is
                    // always removed.
                    if (!hasCorruptedInstrumentBin)
                        DeleteDir(binSourceDir);
                    DeleteDir(xmlTargetDir);
                }

                // This line runs only when no exception left the try block.
                ReportProgress(100);
                return project;
            }
            
            /// <summary>
            /// Path.GetTempFileName creates an empty file and returns its name. That name without
            /// its extension becomes a folder path under the temp path, retried until no folder of
            /// that name exists. The folder itself is not created here.
            /// </summary>
            private string GetTempDir()
            {
                var result = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
                while (Directory.Exists(result))
                    result = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
                return result;
            }
            
            /// <summary>
            /// Deletes the folder and its contents if it exists. Any exception is swallowed so that
            /// cleanup in the finally block never replaces the download's own outcome.
            /// </summary>
            private void DeleteDir(string dir)
            {
                if (Directory.Exists(dir))
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
            }
        }
    }
}
