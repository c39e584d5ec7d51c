/*
 * Exports a project from an instrument over an IPP connection and compiles the transferred files
 * into an IciProject. The static Create factory reads the instrument info and the channel's
 * transfer-mode setting, then picks one of two nested workers. DoWork opens IPP communication,
 * checks the license, opens the download/upload menu and hands the connection to that worker's
 * CreateProjectAsync. The legacy worker converts the project to XML on the instrument and
 * downloads each file into memory. The modern worker downloads the project folder locally,
 * converts it to binary form on this machine and reads it back; both compile byte buffers through
 * PadfxProjectBridge and share the size fields for progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Log;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

/// <summary>
/// Base for the two export strategies; subclasses supply only CreateProjectAsync, while connection
/// handling, license check and menu setup stay here.
/// </summary>
abstract class ProjectExportWorker : IppInstrumentChannelWorkerBase<IciProject>
{
    IppConnection ippConnection;
    IciProjectInfo projectInfo;


    /// <summary>
    /// Byte counters that turn per-file progress into overall progress: totalSize is the sum of all
    /// file sizes, currentSize the bytes of files already finished, and currentFileSize the file in
    /// progress; each worker resets them before its file loop.
    /// </summary>
    long totalSize;
    long currentSize;
    long currentFileSize;

    protected ProjectExportWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel)
        : base(instrumentChannel)
    {
        this.ippConnection = ippConnection;
        this.projectInfo = projectInfo;
    }

    //ThreadMethod
    protected override Task<IciProject> DoWork()
    {
        // ExportProjectAsync runs inside the communication scope that UseIppCommunication sets up
        // for the connection.
        return IppTools.UseIppCommunication(ippConnection, ExportProjectAsync);
    }

    protected abstract Task<IciProject> CreateProjectAsync(IppConnection serverConnection);

    async Task<IciProject> ExportProjectAsync(IppConnection serverConnection)
    {
        // The license check and menu opening run before any worker-specific transfer, and the
        // check is given the same cancel callbacks as the later steps.
        IppTools.CheckLicense(serverConnection, () => ShouldCancel(), () => HandlePossibleCancelRequest());
        OpenDownloadUploadMenu(serverConnection);
        return await CreateProjectAsync(serverConnection);
    }

    /// <summary>
    /// Maps a 0–100 step onto 0–50 so the on-instrument XML conversion fills the first half of the
    /// legacy progress bar; 60 reports 30.
    /// </summary>
    private void ReportHalfProgress(int percent) => ReportProgress(percent / 2);

    public static ProjectExportWorker Create(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel)
    {
        VersionInfo protocolVersion = null;
        TransferMode dataTransferMode = TransferMode.Xml;
        InstrumentInfo instrumentInfo;
        {
            // Cancellation is never requested and progress is discarded for this query; an error
            // aborts creation with the instrument's error number.
            IppCommandResult<InstrumentInfo> instrumentInfo_result = IppTools.GetInstrumentInfo(ippConnection, () => false, progress => { });
            if (instrumentInfo_result.WasError)
                throw new InstrumentChannelCommunicationException("The instrument connection could not be established with error: " + instrumentInfo_result.ErrorNumber);
            instrumentInfo = instrumentInfo_result.Value;

            // Both inputs of the choice below come from here: the mode from channel settings and
            // the protocol version from the instrument info.
            dataTransferMode = Channel.Settings.DataTransferMode;
            protocolVersion = GetProtocolVersion(instrumentInfo);
        }

        if (dataTransferMode == TransferMode.Auto)
        {
            // In Auto mode an instrument known to be older than protocol 1.5.485 gets the legacy
            // worker; a null version does not count as older and falls through to the BINFORMAT
            // check.
            if (protocolVersion != null && protocolVersion.CompareTo(VersionInfo.Parse("1.5.485")) < 0)
                return new LegacyProjectWorker(ippConnection, projectInfo, instrumentChannel);

            byte productFamily;
            // BINFORMAT must parse as a byte naming a product family the local converter accepts;
            // a missing property, a non-numeric value or an unsupported family falls back to
            // legacy.
            if (byte.TryParse(instrumentInfo.GetProperty(InstrumentInfoProperty.BINFORMAT)?.Value, out productFamily) && XmlConvertInterop.IsConvertibleToXml(productFamily))
                return new ModernProjectWorker(ippConnection, projectInfo, instrumentChannel, productFamily);

            return new LegacyProjectWorker(ippConnection, projectInfo, instrumentChannel);
        }
        else if (dataTransferMode == TransferMode.Bin)
        {
            // Bin mode has no fallback: the modern worker is used only when the version is known,
            // at least 1.5.485, and the family is convertible; anything else throws.
            if (protocolVersion != null && protocolVersion.CompareTo(VersionInfo.Parse("1.5.485")) >= 0)
            {
                byte productFamily;
                if (byte.TryParse(instrumentInfo.GetProperty(InstrumentInfoProperty.BINFORMAT)?.Value, out productFamily) && XmlConvertInterop.IsConvertibleToXml(productFamily))
                    return new ModernProjectWorker(ippConnection, projectInfo, instrumentChannel, productFamily);
            }

            throw new InstrumentChannelCommunicationException("Setting TransferMode must be either File or Bin.");
        }
        else
        {
            // Every other transfer mode uses the legacy worker.
            return new LegacyProjectWorker(ippConnection, projectInfo, instrumentChannel);
        }
    }

    /// <summary>
    /// Exports by letting the instrument write the project as XML plus files into its export
    /// folder, then downloading those files one by one into memory.
    /// </summary>
    private sealed class LegacyProjectWorker : ProjectExportWorker
    {
        public LegacyProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel)
            : base(ippConnection, projectInfo, instrumentChannel)
        {
        }

        protected override async Task<IciProject> CreateProjectAsync(IppConnection ippConnection)
        {
            var projectPath = IppUtility.Paths.Combine(IppUtility.Paths.EXPORT_PROJECT_PATH, projectInfo.Name);

            {
                // Empties the instrument's export folder, under which projectPath lies, before the
                // conversion writes into it.
                var result = IppTools.DeleteDirectoryAll(ippConnection, IppUtility.Paths.EXPORT_PROJECT_PATH, () => ShouldCancel(), null);
                if (result.WasCanceled)
                    HandlePossibleCancelRequest();
            }

            string projectXml;
            {
                // Progress of this step goes through ReportHalfProgress, and 50 is reported
                // afterwards so the bar lands exactly at the midpoint.
                var result = IppTools.ConvertProjectToXml(ippConnection, projectInfo.FullPath, projectPath, () => ShouldCancel(), ReportHalfProgress);

                if (result.WasError)
                    throw new InstrumentChannelCommunicationException();

                if (result.WasCanceled)
                    HandlePossibleCancelRequest();

                projectXml = result.Value;

                ReportProgress(50);
            }

            {
                // The list is driven by the XML returned above; only entries of type File count
                // toward totalSize and become resources, other entries are skipped.
                var result = IppTools.GetFileList(ippConnection, projectXml, true, () => ShouldCancel(), null, null);
                if (result.WasError)
                    throw new InstrumentChannelCommunicationException();

                if (result.WasCanceled)
                    HandlePossibleCancelRequest();

                totalSize = result.Value.Where(fileInfo => fileInfo.FileType == IppFileType.File).Sum(fileInfo => fileInfo.Size);
                currentSize = 0L;


                var resources = new List<IciProjectResource>();

                foreach (var fileInfo in result.Value)
                {
                    // Strips every occurrence of projectPath, leaving the path relative to the
                    // exported project.
                    string relativePath = fileInfo.Path.Replace(projectPath, "");

                    if (fileInfo.FileType == IppFileType.File)
                    {
                        currentFileSize = fileInfo.Size;

                        // The buffer is pre-sized to the file's reported size, which is narrowed
                        // to int here.
                        using (var stream = new MemoryStream((int)currentFileSize))
                        {
                            // Maps the file's 0–100 progress onto 50–100 overall: with totalSize
                            // 1000, currentSize 200, currentFileSize 400 and progressValue 50,
                            // 200+200=400 bytes gives 40 percent, halved to 20, reported as 70.
                            var downloadResult = IppTools.DownloadFile(ippConnection, fileInfo, stream, () => ShouldCancel(), progressValue => ReportProgress(50 + (int)(((100L * (progressValue * currentFileSize / 100L + currentSize)) / Math.Max(totalSize, 1L))) / 2));

                            if (downloadResult.WasError)
                                throw new InstrumentChannelCommunicationException();

                            if (downloadResult.WasCanceled)
                                HandlePossibleCancelRequest();

                            resources.Add(new IciProjectResource.Buffer(fileInfo.Name, relativePath, stream.ToArray()));

                            // Advanced only after a download finishes, so the formula above counts
                            // finished files plus a share of the current one.
                            currentSize += currentFileSize;
                        }
                    }
                }

                var importResult = await PadfxProjectBridge.CompileProjectAsync(resources);

                var result2 = importResult;
                // The compiled project is renamed to the instrument's project name.
                result2.Name = projectInfo.Name;
                ReportProgress(100);

                return result2;
            }
        }
    }

    /// <summary>
    /// Exports by downloading the project folder to a local temp directory and converting it
    /// locally for the stored product family.
    /// </summary>
    private sealed class ModernProjectWorker : ProjectExportWorker
    {
        readonly byte productFamily;

        public ModernProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel, byte productFamily)
            : base(ippConnection, projectInfo, instrumentChannel)
        {
            this.productFamily = productFamily;
        }

        /// <summary>
        /// Compared case-insensitively, so ".DDD4" matches any casing of that extension.
        /// </summary>
        static readonly HashSet<String> DatabaseExtensionSet = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        { 
            ".ddd", 
            ".dirt", 
            ".ldb", 
            ".ddc", 
            ".ddm", 
            ".ddq", 
            ".phd", 
            ".bto", 
            ".ddt", 
            ".DDD4", 
            ".mp"
        };

        /// <summary>
        /// Used as the filter predicate for DownloadDirectory: true for names ending in either
        /// suffix or whose extension is in the set.
        /// </summary>
        static bool IsDatabaseFile(string file)
        {
            return file.EndsWith("<suffix-1>", StringComparison.OrdinalIgnoreCase)
                || file.EndsWith("<suffix-2>", StringComparison.OrdinalIgnoreCase)
                || DatabaseExtensionSet.Contains(Path.GetExtension(file ?? string.Empty));
        }

        protected override async Task<IciProject> CreateProjectAsync(IppConnection ippConnection)
        {
            // Set only when compilation reports page errors; it decides in the finally block
            // whether the downloaded folder survives.
            var keepTempFolder = false;
            IciProject result = null;
            var tempPath = CreateTempPath();
            var convertedPath = string.Empty;

            try
            {
                //1 Prepare instrument.
                var provisionResult = IppTools.ProjectPrepare(ippConnection, projectInfo.Name, () => ShouldCancel());
                // A failed prepare stops the export before anything is downloaded, but the finally
                // block still runs for the temp path.
                if (provisionResult.WasError)
                    throw new InstrumentChannelCommunicationException(string.Format("Failed to export project with error: " + provisionResult.ErrorNumber));

                //2 Download the project.
                {
                    // Unlike the legacy worker, the download reports the full 0–100 range
                    // directly.
                    var downloadResult = IppTools.DownloadDirectory(ippConnection, projectInfo.FullPath, tempPath, () => ShouldCancel(), progress => ReportProgress(progress), IsDatabaseFile);
                    if (downloadResult.WasError)
                        throw new InstrumentChannelCommunicationException("Failed to export project with error: " + downloadResult.ErrorNumber);
                    if (downloadResult.WasCanceled)
                        HandlePossibleCancelRequest();
                }

                //3 Convert the downloaded files.
                convertedPath = CreateTempPath();
                // Converts the downloaded tree into a second temp folder; the download folder
                // itself is left as is, which is why it can be kept for inspection below.
                XmlConvertInterop.ConvertToBin(tempPath, convertedPath, productFamily, null);

                //4 Read the converted files and compile the project.
                var files = Directory.EnumerateFiles(convertedPath, "*.*", SearchOption.AllDirectories).Select(file => new FileInfo(file)).ToList();

                totalSize = files.Sum(file => file.Length);
                currentSize = 0L;

                var resources = new List<IciProjectResource>();

                foreach (var file in files)
                {
                    currentFileSize = file.Length;

                    // Makes the folder relative to the conversion root: a file in
                    // convertedPath/Pages gets "Pages", and a file directly in the root gets an
                    // empty relative path.
                    var relativePath = file.DirectoryName.Replace(convertedPath, "");
                    relativePath = relativePath.TrimStart(Path.DirectorySeparatorChar);

                    // Each converted file is read fully into memory before compilation.
                    var content = File.ReadAllBytes(file.FullName);

                    currentSize += currentFileSize;

                    resources.Add(new IciProjectResource.Buffer(file.Name, relativePath, content));
                }

                result = await PadfxProjectBridge.CompileProjectAsync(resources);
                result.Name = projectInfo.Name;

                //5 Keep the downloaded files when the log reports page errors.
                if (result.Log.Any(x => x.IsPagesError()))
                {
                    //Add the log
                    result.Log.Add(new IciLogMessage()
                    {
                        Type = "Info",
                        Text = tempPath,
                    });
                    // The temp path is also logged as an Info message, so the folder named in the
                    // log still exists afterwards.
                    keepTempFolder = true;
                }
            }
            finally
            {
                // Runs on success and failure alike; both folders are handed to the debugger
                // before they are deleted.
                Channel.Debugger?.Emmit(new DirectoryInfo(tempPath), "Temporary project folder");
                Channel.Debugger?.Emmit(new DirectoryInfo(convertedPath), "<folder-label>");

                //Delete local folder
                if (!keepTempFolder)
                    DeleteDirectory(tempPath);
                // The converted folder is always removed; only the download folder can be kept.
                DeleteDirectory(convertedPath);
            }

            // Reached only when no exception escaped the try block.
            ReportProgress(100);

            return result;
        }

        string CreateTempPath()
        {
            // Builds a folder path under the system temp directory from the name GetTempFileName
            // returns and retries while a directory of that name exists; the directory itself is
            // not created here.
            var tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
            while (Directory.Exists(tempPath))
                tempPath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
            return tempPath;
        }

        void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                try
                {
                    // Failures are traced rather than thrown, so cleanup in the finally block does
                    // not replace the export's result or its original exception.
                    Directory.Delete(path, true);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                }
            }
        }
    }
}
