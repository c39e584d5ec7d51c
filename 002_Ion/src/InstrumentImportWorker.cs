using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using InstrumentInfo = Ion.Sdk.Ici.InstrumentInfo;

/// <summary>
/// The bool result is true when the import finished, and false when a subclass stops early on
/// cancellation or on an error it treats as non-fatal.
/// </summary>
internal abstract class InstrumentImportWorker : IppInstrumentChannelWorkerBase<bool>
{
    private IppConnection connection;
    /// <summary>
    /// Set directly by the project constructor, or filled from workspace in PerformAsync before any
    /// region check reads it.
    /// </summary>
    private IciProject project;
    /// <summary>
    /// Set only by the workspace constructor; null when the worker was built from a project.
    /// </summary>
    private Workspace workspace;
    private readonly InstrumentInfo instrumentInfo;

    /// <summary>
    /// Upload progress state for ProjectImportWorker: total bytes of all resources, bytes of files
    /// already uploaded, and the size of the file now uploading; ReportProgressTargetInstrument
    /// combines the three.
    /// </summary>
    private long bytesTotal;
    private long bytesTransferred;
    private long bytesTransferredCurrent;

    /// <summary>
    /// Initializes a new instance of the <see cref="InstrumentImportWorker" /> class.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="project">The project.</param>
    /// <param name="channel">The channel.</param>
    /// <param name="instrumentInfo">The instrument information.</param>
    protected InstrumentImportWorker(IppConnection connection, IciProject project,
                                        InstrumentChannel channel, InstrumentInfo instrumentInfo)
        : base(channel)
    {
        // Only the project or workspace argument is null-checked; connection and instrumentInfo
        // are stored as given.
        this.project = project ?? throw new ArgumentNullException(nameof(project));
        this.connection = connection;
        this.instrumentInfo = instrumentInfo;
    }

    protected InstrumentImportWorker(IppConnection connection, Workspace workspace,
                                        InstrumentChannel channel, InstrumentInfo instrumentInfo)
        : base(channel)
    {
        this.workspace = workspace ?? throw new ArgumentNullException(nameof(workspace));
        this.connection = connection;
        this.instrumentInfo = instrumentInfo;
    }

    protected override Task<bool> DoWork()
    {
        // PerformAsync receives the connection from UseIppCommunication, so the whole import runs
        // inside that communication session.
        return IppTools.UseIppCommunication<bool>(this.connection, this.PerformAsync);
    }

    private void ReportProgressTargetInstrument(int progressPercentage)
    {
        // Maps one file's percentage onto the 0–50% upload range, weighted by bytes. Example:
        // total 1000, transferred 400, current 200, 50% gives 50*200/100=100, plus 400 is 500,
        // times 100 over 1000 is 50, halved to 25.
        ReportProgress((int)(100 * (progressPercentage * this.bytesTransferredCurrent / 100 + this.bytesTransferred) / Math.Max(this.bytesTotal, 1L)) / 2);
    }

    private void ReportProgressSourceInstrument(int progressPercentage)
    {
        // Maps the instrument's conversion progress onto 50–100%: 0 gives 50 and 100 gives 100.
        // Integer division drops the remainder, so 31 gives 65.
        ReportProgress(50 + (progressPercentage / 2));
    }

    /// <summary>
    /// Runs the mode-specific transfer after PerformAsync has validated the instrument and region;
    /// by then this.project is set.
    /// </summary>
    protected abstract Task<bool> ImportProject(IciProject project);

    public static InstrumentImportWorker CreateForProject(IppConnection connection, IciProject project, InstrumentChannel channel)
    {
        // Instrument info is read before any worker exists, and the same info is handed to the
        // worker for its profile and firmware lookups.
        var info = GetTransferModeAndInstrumentInfo(connection, channel);

        // Bin selects local conversion and directory upload; any other result selects conversion
        // on the instrument.
        var useBin = info.Item1 == TransferMode.Bin;
        if (useBin)
        {
            return new WorkspaceImportWorker(connection, project, channel, info.Item2);
        }

        return new ProjectImportWorker(connection, project, channel, info.Item2);
    }

    public static InstrumentImportWorker CreateForWorkspace(IppConnection connection, Workspace workspace, InstrumentChannel channel)
    {
        // Same selection as CreateForProject; the chosen worker builds the project from the
        // workspace later, in PerformAsync.
        var info = GetTransferModeAndInstrumentInfo(connection, channel);

        var useBin = info.Item1 == TransferMode.Bin;
        if (useBin)
        {
            return new WorkspaceImportWorker(connection, workspace, channel, info.Item2);
        }

        return new ProjectImportWorker(connection, workspace, channel, info.Item2);
    }

    /// <summary>
    /// Gets the transfer mode and instrument information.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="channel">The channel.</param>
    /// <returns>The transfer mode to use and the instrument information.</returns>
    /// <exception cref="InstrumentChannelCommunicationException">
    /// The instrument information could not be read, or binary transfer was requested but is not supported.
    /// </exception>
    private static (TransferMode, InstrumentInfo) GetTransferModeAndInstrumentInfo(IppConnection connection, InstrumentChannel channel)
    {
        // The callbacks never request cancellation and discard progress.
        var infoResult = IppTools.GetInstrumentInfo(connection, () => false, (int progress) => { });

        if (infoResult.WasError)
        {
            throw new InstrumentChannelCommunicationException($"Error {infoResult.ErrorNumber} reading instrument information, cannot determine data transfer mode.");
        }

        var info = infoResult.Value;
        // The configured mode decides how the memory level is used below.
        var mode = Channel.Settings.DataTransferMode;

        byte mLevel = GetMemoryLevel(info);

        // Auto falls back to Xml when the memory level cannot be converted to binary, so this
        // branch never throws.
        if (mode == TransferMode.Auto)
        {
            return XmlConvertInterop.IsConvertibleToBin(mLevel) ? (TransferMode.Bin, info) : (TransferMode.Xml, info);
        }

        // An explicit Bin request throws rather than falling back to Xml.
        if (mode == TransferMode.Bin)
        {
            if (XmlConvertInterop.IsConvertibleToBin(mLevel))
            {
                return (TransferMode.Bin, info);
            }

            throw new InstrumentChannelCommunicationException("Binary transfer not supported.");
        }

        // Any mode other than Auto or Bin yields Xml without checking the memory level.
        return (TransferMode.Xml, info);
    }

    private static byte GetMemoryLevel(InstrumentInfo info)
    {
        // A missing property gives null through ?., and null, non-numeric or out-of-range text
        // such as "300" all fail TryParse, leaving 0.
        byte mLevel = byte.TryParse(info.GetProperty(InstrumentInfo.KnownIds.MemoryLevelSystemVersion)?.Value,
                                    out mLevel) ? mLevel : default;
        return mLevel;
    }

    private async Task<bool> PerformAsync(IppConnection instrument)
    {
        // The license check and menu opening come before any data is read or uploaded. Later
        // checks run in a fixed order: profile, variant, project, region, child region.
        IppTools.CheckLicense(instrument, this.ShouldCancel, this.HandlePossibleCancelRequest);
        this.OpenDownloadUploadMenu(instrument);

        var profileCode = this.instrumentInfo.GetProperty(InstrumentInfo.KnownIds.ProfileCode)?.Value;
        if (profileCode == null)
        {
            throw new NullReferenceException("Instrument profile code is not available.");
        }

        // Variants are matched by exact equality of their code.
        var variant = DataDisplayInfos.InstrumentVariantInfoList.FirstOrDefault(v => v.Code == profileCode);
        if (variant == null)
        {
            throw new UnsupportedInstrumentException(profileCode);
        }

        if (this.project == null)
        {
            // Workers built from a workspace get their project only here; this must come before
            // the region checks below, which dereference this.project.
            this.project = await ObjectInitializerExtensions.ToObjectAsync<IciProject>((IObjectInitializer<IciProject>)this.workspace);
        }

        // The variant must list a region whose Id equals the project's RegionId.
        if (!variant.SimpleRegionInfoList.Exists(this.IsJsonSerializationEnabled))
        {
            throw new UnsupportedRegionException(this.project.InRegion.RegionId, this.project.InRegion.ChildRegionId);
        }

        // Uses the same Id test as the Exists call above, so First cannot throw here.
        var region = variant.SimpleRegionInfoList.First(this.IsSupportedChildRegions);
        // Throws unless some child region of the matched region equals the project's
        // ChildRegionId. An empty child region list also throws, because All is true on empty
        // input.
        if (MaskValueExtension.GetChildRegions(region).All(this.IsOtherChildRegion))
        {
            throw new UnsupportedRegionException(this.project.InRegion.RegionId, this.project.InRegion.ChildRegionId);
        }

        return await this.ImportProject(this.project);
    }

    private bool IsJsonSerializationEnabled(SimpleRegionInfo x)
                                                => x.Id == (int)this.project.InRegion.RegionId;

    private bool IsSupportedChildRegions(SimpleRegionInfo x)
                                                => x.Id == (int)this.project.InRegion.RegionId;

    /// <summary>
    /// True when x differs from the project's child region; used with All to detect that no child
    /// region matches.
    /// </summary>
    private bool IsOtherChildRegion(int x) => x != (int)this.project.InRegion.ChildRegionId;

    private sealed class ProjectImportWorker : InstrumentImportWorker
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectImportWorker" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="project">The project.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="instrumentInfo">The instrument information.</param>
        public ProjectImportWorker(IppConnection connection,
                                    IciProject project, InstrumentChannel channel, InstrumentInfo instrumentInfo)
            : base(connection, project, channel, instrumentInfo)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectImportWorker" /> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="workspace">The workspace.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="instrumentInfo">The instrument information.</param>
        public ProjectImportWorker(
            IppConnection connection, Workspace workspace, InstrumentChannel channel, InstrumentInfo instrumentInfo)
                : base(connection, workspace, channel, instrumentInfo)
        {
        }

        /// <summary>
        /// Uploads the project files to the instrument and lets the instrument convert them.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>bool.</returns>
        /// <exception cref="InstrumentChannelCommunicationException"></exception>
        protected override async Task<bool> ImportProject(IciProject project)
        {
            // Delete import directory files
            var deleteResult = IppTools.DeleteDirectoryAll(this.connection,
                                                            IppUtility.Paths.IMPORT_PROJECT_PATH, this.ShouldCancel, null);
            // A canceled delete is passed to HandlePossibleCancelRequest before any upload starts.
            if (deleteResult.WasCanceled)
            {
                this.HandlePossibleCancelRequest();
            }

            // Begin upload files
            var resources = (await PadfxProjectBridge.DecompileProjectAsync(project)).ToList();

            // The total sets the scale of the 0–50% upload range, and resetting transferred starts
            // that range at zero.
            this.bytesTotal = resources.Sum(i => i.Length);
            this.bytesTransferred = 0;

            foreach (var resource in resources)
            {
                var resourceData = await resource.ReadAsync();

                using (var reader = new MemoryStream(resourceData))
                {
                    // Set before the upload so the progress callback scales this file's percentage
                    // by its size.
                    this.bytesTransferredCurrent = resource.Length;
                    var upLoadResult = IppTools.UploadFile(this.connection,
                                        reader,
                                        IppUtility.Paths.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH, project.Name,
                                                        resource.RelativePath, resource.Name),
                                        this.ShouldCancel, this.ReportProgressTargetInstrument);

                    // Errors are checked before cancellation and throw with the instrument's error
                    // number.
                    if (upLoadResult.WasError)
                    {
                        throw new InstrumentChannelCommunicationException($"Error {upLoadResult.ErrorNumber}");
                    }

                    if (upLoadResult.WasCanceled)
                    {
                        this.HandlePossibleCancelRequest();
                    }

                    // Added only after the file finishes, so the next file's progress starts from
                    // the completed total.
                    this.bytesTransferred += bytesTransferredCurrent;
                }
            }

            // Target instrument converts project
            var projectPath = IppUtility.Paths.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH, project.Name);
            // The instrument's conversion progress maps to 50–100% through
            // ReportProgressSourceInstrument.
            var convertResult = IppTools.ConvertXmlToProject(this.connection, projectPath,
                                                                project.Name, ShouldCancel, ReportProgressSourceInstrument);

            if (convertResult.WasError)
            {
                // Error number 12 becomes a false result instead of an exception; every other
                // error throws.
                if (convertResult.ErrorNumber == 12)
                {
                    return false;
                }

                throw new InstrumentChannelCommunicationException();
            }

            if (convertResult.WasCanceled)
            {
                this.HandlePossibleCancelRequest();
            }

            // Makes sure 100% is reported even if the conversion callback never reached it.
            this.ReportProgress(100);

            return true;
        }
    }

    /// <summary>
    /// Binary path: converts the project on the local machine for the instrument's memory level,
    /// then uploads the output directory as a new project.
    /// </summary>
    private sealed class WorkspaceImportWorker : InstrumentImportWorker
    {
        /// <summary>
        /// Read once at construction from the instrument info chosen by the factory; used for the
        /// local conversion.
        /// </summary>
        private readonly byte instrumentMLevel;
        private readonly string firmwareVersion;
        private readonly string firmwareName;

        public WorkspaceImportWorker(IppConnection connection, IciProject project,
                                        InstrumentChannel channel, InstrumentInfo instrumentInfo)
            : base(connection, project, channel, instrumentInfo)
        {
            this.firmwareVersion = instrumentInfo.GetProperty(InstrumentInfo.KnownIds.FirmwareVersion).Value;
            this.instrumentMLevel = GetMemoryLevel(instrumentInfo);
            // Takes the text after the first colon up to the next one, so "X:Y" gives "Y", and a
            // version with no colon gives an empty name.
            this.firmwareName = this.firmwareVersion.Split(':').Skip(1).FirstOrDefault() ?? string.Empty;
        }

        public WorkspaceImportWorker(IppConnection connection,
                                        Workspace workspace, InstrumentChannel channel, InstrumentInfo instrumentInfo)
                : base(connection, workspace, channel, instrumentInfo)

        {
            this.instrumentMLevel = GetMemoryLevel(instrumentInfo);
            this.firmwareVersion = instrumentInfo.GetProperty(InstrumentInfo.KnownIds.FirmwareVersion).Value;
            this.firmwareName = this.firmwareVersion.Split(':').Skip(1).FirstOrDefault() ?? string.Empty;
        }

        protected override async Task<bool> ImportProject(IciProject project)
        {
            // Written before the try; if writing fails, WriteResourcesToTempDirectoryAsync removes
            // its own directory, so only a returned path needs cleanup here.
            var sourceDirectory = await this.WriteResourcesToTempDirectoryAsync(project);
            // Empty until created, so the finally block always has a value to pass;
            // DeleteDirectoryTree skips paths that do not exist.
            var tempLocalDirectory = string.Empty;
            try
            {
                tempLocalDirectory = CreateTempDirectory();

                // Convert the project locally
                var latestBinVersion = XmlConvertInterop.GetLatestBinFormatVersion();
                // Targets the lower of the instrument's level and the converter's newest format;
                // for example, level 7 with latest 5 gives 5.
                var minMLevel = Math.Min(this.instrumentMLevel, latestBinVersion);
                XmlConvertInterop.ConvertToXml(sourceDirectory, tempLocalDirectory, this.firmwareName, this.firmwareVersion, minMLevel, true, null);

                var nameResult = this.GetUniqueProjectName(project);
                if (nameResult.WasError)
                {
                    throw new InstrumentChannelCommunicationException($"Error {nameResult.ErrorNumber}");
                }

                // Cancellation here and in the later steps returns false instead of calling
                // HandlePossibleCancelRequest.
                if (nameResult.WasCanceled)
                {
                    return false;
                }

                var projectName = nameResult.Value;

                // The target directory is created on the instrument under the unique name before
                // anything is uploaded into it.
                var createResult = IppTools.CreateDirectory(this.connection, IppUtility.Paths.PROJECTS_PATH, projectName, ShouldCancel, null);
                if (createResult.WasError)
                {
                    throw new InstrumentChannelCommunicationException($"Error {createResult.ErrorNumber}");
                }

                if (createResult.WasCanceled)
                {
                    return false;
                }

                // Upload the converted project to the instrument
                var uploadResult = IppTools.UploadDirectory(this.connection,
                                            IppUtility.Paths.Combine(IppUtility.Paths.PROJECTS_PATH, projectName),
                                            tempLocalDirectory,
                                            ShouldCancel,
                                            ReportProgress);
                // Upload progress goes straight to ReportProgress, so this mode uses the whole
                // 0–100 range.
                if (uploadResult.WasError)
                {
                    throw new InstrumentChannelCommunicationException($"Error {uploadResult.ErrorNumber}");
                }

                if (uploadResult.WasCanceled)
                {
                    return false;
                }
            }
            finally
            {
                // Runs on success, on early returns and on exceptions, deleting both local trees.
                DeleteDirectoryTree(sourceDirectory);
                DeleteDirectoryTree(tempLocalDirectory);
            }

            return true;
        }

        private async Task<string> WriteResourcesToTempDirectoryAsync(IciProject project)
        {
            var tempLocalDirectory = CreateTempDirectory();
            try
            {
                // CreateTempDirectory only returns a path, so the directory is created here.
                Directory.CreateDirectory(tempLocalDirectory);
                var resources = await PadfxProjectBridge.DecompileProjectAsync(project);

                foreach (var resource in resources)
                {
                    var localPath = tempLocalDirectory;
                    // Resources with no relative path go to the directory root.
                    if (!string.IsNullOrEmpty(resource.RelativePath))
                    {
                        localPath = Path.Combine(tempLocalDirectory, resource.RelativePath);
                        Directory.CreateDirectory(localPath);
                    }

                    var localFile = Path.Combine(localPath, resource.Name);
                    var data = await resource.ReadAsync();
                    File.WriteAllBytes(localFile, data);
                }
            }
            catch
            {
                // Removes the partial tree and rethrows the original exception.
                DeleteDirectoryTree(tempLocalDirectory);
                throw;
            }

            return tempLocalDirectory;
        }

        /// <summary>
        /// Returns the listing's cancel and error flags with an empty value, or a success result
        /// holding a name that no directory in PROJECTS_PATH uses.
        /// </summary>
        private IppCommandResult<string> GetUniqueProjectName(IciProject project)
        {
            var listResult = IppTools.GetFileList(this.connection, IppUtility.Paths.PROJECTS_PATH, false, ShouldCancel, (int progress) => { }, null);

            if (listResult.WasError || listResult.WasCanceled)
            {
                return new IppCommandResult<string>(listResult.WasCanceled, listResult.WasError, listResult.ErrorNumber, string.Empty);
            }

            // Only directory entries count, compared case-insensitively, so a file with the
            // project's name does not force a suffix.
            var existingNames = new HashSet<string>(
                listResult.Value.Where(i => i.FileType == IppFileType.Directory).Select(i => i.Name),
                StringComparer.OrdinalIgnoreCase);

            var projectName = project.Name;
            var index = 0;
            while (existingNames.Contains(projectName))
            {
                // Appends an increasing suffix: if "Plant" and "plant_1" exist, the loop tries
                // "Plant_1", then returns "Plant_2".
                projectName = string.Format("{0}_{1}", project.Name, ++index);
            }

            return new IppCommandResult<string>(false, false, 0, projectName);
        }

        private string CreateTempDirectory()
        {
            // Path.GetTempFileName creates a uniquely named file in the temp folder. Its name
            // without extension becomes the directory name, and the loop retries while a directory
            // with that name exists. Only the path is returned.
            string tempLocalDirectory = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));

            while (Directory.Exists(tempLocalDirectory))
            {
                tempLocalDirectory = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
            }

            return tempLocalDirectory;
        }

        private void DeleteDirectoryTree(string path)
        {
            if (Directory.Exists(path))
            {
                try
                {
                    Directory.Delete(path, true);
                }
                catch (Exception ex)
                {
                    // Failures are traced, not thrown, so cleanup in a finally block does not
                    // replace an exception already in flight.
                    Trace.TraceError(ex.Message);
                }
            }
        }
    }
}
