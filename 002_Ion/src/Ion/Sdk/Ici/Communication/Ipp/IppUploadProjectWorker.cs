/*
 * Uploads a project to an instrument over an IPP connection, either as XML files that the
 * instrument converts or as binary data converted locally. The static Create methods query the
 * instrument info once, choose the transfer mode from the channel settings and the instrument's
 * binary format version, and construct the matching Xml or Binary subclass with that info. Shared
 * DoWork checks the license, opens the download/upload menu, resolves the project from a workspace
 * if needed, validates the profile and regions, and then calls the subclass's UploadProject. The
 * Xml path splits progress between file uploads and conversion; the Binary path works in temporary
 * local folders, which it deletes in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Interop.Api;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using Ion.Tools.Interop;

namespace Ion.Sdk.Ici.Communication.Ipp
{

    internal abstract class IppUploadProjectWorker : IppInstrumentChannelWorkerBase<bool>
    {
        private IppConnection ippConnection;
        /// <summary>
        /// One constructor sets project and the other sets workspace; DoWork converts the workspace
        /// into project on its first run.
        /// </summary>
        private IciProject project;

        private Workspace workspace;
        /// <summary>
        /// Fetched once by Create. DoWork reads the profile code from it instead of querying the
        /// instrument again, and Binary reads its version fields from it.
        /// </summary>
        private readonly InstrumentInfo instrumentInfo;

        /// <summary>
        /// Progress bookkeeping used only by the Xml upload loop: total bytes, bytes already
        /// uploaded, and bytes of the file in flight.
        /// </summary>
        private long totalSize;
        private long currentSize;
        private long newSize;

        /// <summary>
        /// Runs inside the IPP session after every check in DoWork passes. Returns true when the
        /// project was uploaded and false when it was not (error 12 for Xml, a cancel for Binary);
        /// other failures throw.
        /// </summary>
        protected abstract bool UploadProject(IciProject project);

        /// <summary>
        /// Maps one file's percentage onto 0–50. With totalSize 2000, currentSize 1000, newSize 400
        /// at 25%: 25*400/100 = 100, plus 1000 is 1100, times 100 over 2000 is 55, halved to 27.
        /// </summary>
        private void ReportProgress1(int percentage)
        {
            // Report progress as an aggregated value.
            this.ReportProgress((int)((100L * ((percentage * this.newSize / 100L) + this.currentSize)) / this.totalSize) / 2);
        }

        /// <summary>
        /// Maps conversion progress onto 50–100; 1 gives 50 because of integer division, and 100
        /// gives 100.
        /// </summary>
        private void ReportProgress2(int percentage)
        {
            // 50% + 50% of the processed percentage.
            this.ReportProgress(50 + (percentage / 2));
        }


        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IppTools.UseIppCommunication(
            this.ippConnection,
            ippConnection =>
            {
                IppTools.CheckLicense(ippConnection, this.ShouldCancel, this.HandlePossibleCancelRequest);
                this.OpenDownloadUploadMenu(ippConnection);
                // Check if instrument supports autotests.
                var profileCode = this.instrumentInfo.GetProperty(InstrumentInfo.KnownIds.ProfileCode)?.Value
                    ?? throw new NullReferenceException("Missing profile code.");
                var instrumentInfoVariant = Ddr.DataDisplayInfos.InstrumentVariantInfoList
                    .FirstOrDefault(item => item.Code == profileCode)
                    ?? throw new UnsupportedInstrumentException(profileCode);

                this.project ??= workspace.ToObject();
                // Check if instrument supports given regions.
                if (!instrumentInfoVariant.SimpleRegionInfoList.Exists(c => c.Id == this.project.InRegion.RegionId))
                    throw new UnsupportedRegionException(this.project.InRegion.RegionId, this.project.InRegion.ChildRegionId);

                var masterRegionInfo = instrumentInfoVariant.SimpleRegionInfoList.First(c => c.Id == this.project.InRegion.RegionId);
                // All is true on an empty sequence, so a master region without child regions
                // rejects the project.
                if (masterRegionInfo.GetChildRegions().All(id => id != this.project.InRegion.ChildRegionId))
                    throw new UnsupportedRegionException(this.project.InRegion.RegionId, this.project.InRegion.ChildRegionId);

                return this.UploadProject(this.project);
            });
        }

        protected IppUploadProjectWorker(IppConnection ippConnection, IciProject project, InstrumentChannel instrumentChannel, InstrumentInfo instrumentInfo)
            : base(instrumentChannel)
        {
            this.project = project ?? throw new ArgumentNullException(nameof(project), $"{nameof(IppUploadProjectWorker)}: Value ({nameof(project)}) not provided.");
            this.ippConnection = ippConnection;
            this.instrumentInfo = instrumentInfo;
        }

        protected IppUploadProjectWorker(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel, InstrumentInfo instrumentInfo)
            : base(instrumentChannel)
        {
            this.workspace = workspace ?? throw new ArgumentNullException(nameof(workspace), $"{nameof(IppUploadProjectWorker)}: Value ({nameof(workspace)}) not provided.");
            this.ippConnection = ippConnection;
            this.instrumentInfo = instrumentInfo;
        }

        /// <summary>
        /// The instrument is queried here, before the worker exists, so an info error throws from
        /// Create rather than from DoWork; the same info is handed to the new worker.
        /// </summary>
        public static IppUploadProjectWorker Create(IppConnection ippConnection, IciProject project, InstrumentChannel instrumentChannel)
        {
            var (dataTransferMode, instrumentInfo) = GetTransferInfo(ippConnection, instrumentChannel);
            if (dataTransferMode == TransferMode.Bin)
                return new Binary(ippConnection, project, instrumentChannel, instrumentInfo);
            else
                return new Xml(ippConnection, project, instrumentChannel, instrumentInfo);
        }

        public static IppUploadProjectWorker Create(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel)
        {
            var (dataTransferMode, instrumentInfo) = GetTransferInfo(ippConnection, instrumentChannel);
            if (dataTransferMode == TransferMode.Bin)
                return new Binary(ippConnection, workspace, instrumentChannel, instrumentInfo);
            else
                return new Xml(ippConnection, workspace, instrumentChannel, instrumentInfo);
        }


        /// <summary>
        /// The info request uses a cancel check that always answers false and a progress callback
        /// that ignores its value. Auto falls back to XML when binary conversion is not possible;
        /// Bin throws in that case; Xml and any other setting give XML.
        /// </summary>
        private static (TransferMode DataTransferMode, InstrumentInfo InstrumentInfo) GetTransferInfo(IppConnection ippConnection, InstrumentChannel instrumentChannel)
        {
            // GetInstrumentInfo
            var infoResult = IppTools.GetInstrumentInfo(ippConnection, () => false, _ => { });
            if (infoResult.WasError)
                throw new InstrumentChannelCommunicationException($"ERROR {infoResult.ErrorNumber}.");

            var info = infoResult.Value;
            var instrumentBinFormat = GetBinFormatVersion(info);
            // Determine Data Transfer Mode
            switch (Channel.Settings.DataTransferMode)
            {
                case TransferMode.Auto:
                    if (XmlConvert.CanConvertToBin(instrumentBinFormat))
                        return (TransferMode.Bin, info);
                    else
                        return (TransferMode.Xml, info);
                case TransferMode.Bin:
                    if (XmlConvert.CanConvertToBin(instrumentBinFormat))
                        return (TransferMode.Bin, info);
                    else
                        throw new InstrumentChannelCommunicationException("Binary data transfer not supported. Use XML transfer mode instead.");
                case TransferMode.Xml:
                default:
                    return (TransferMode.Xml, info);
            }
        }

        /// <summary>
        /// Parses the memory-level system version as a byte. A missing property, non-numeric text
        /// or a value over 255 gives 0; for example, 7 gives 7 and 300 gives 0.
        /// </summary>
        private static byte GetBinFormatVersion(InstrumentInfo info)
        {
            if (byte.TryParse(info.GetProperty(InstrumentInfo.KnownIds.MemoryLevelSystemVersion)?.Value, out byte binFormatVersion))
                return binFormatVersion;
            return 0;
        }

        /// <summary>
        /// Uploads the project's editable files into the instrument's import folder and has the
        /// instrument convert them there.
        /// </summary>
        private sealed class Xml : IppUploadProjectWorker
        {
            public Xml(IppConnection ippConnection, IciProject project, InstrumentChannel instrumentChannel, InstrumentInfo instrumentInfo)
                : base(ippConnection, project, instrumentChannel, instrumentInfo)
            {
            }

            public Xml(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel, InstrumentInfo instrumentInfo)
                : base(ippConnection, workspace, instrumentChannel, instrumentInfo)
            {
            }

            /// <summary>
            /// Returns false only for conversion error 12; other errors throw, and 100% is reported
            /// only after the cancel check.
            /// </summary>
            protected override bool UploadProject(IciProject project)
            {
                // Delete old project with the same name.
                var deleteResult = IppTools.DeleteDirectoryAll(
                    this.ippConnection,
                    IppUtility.Paths.IMPORT_PROJECT_PATH,
                    this.ShouldCancel,
                    null);

                if (deleteResult.WasCanceled)
                    this.HandlePossibleCancelRequest();

                // Get only editable files that will be uploaded.
                List<IciProjectResource> editableResources = PadfxProjectBridge.DecompileProject(project).ToList();
                this.totalSize = editableResources.Sum(r => r.Length);

                this.currentSize = 0;
                // Upload each file.
                foreach (var resource in editableResources)
                {
                    using MemoryStream stream = new MemoryStream(resource.Read());
                    {
                        // Set before UploadFile so ReportProgress1 sees this file's length. The
                        // using declaration disposes the stream at the end of each iteration.
                        this.newSize = resource.Length;

                        // Upload file.
                        var path = Path.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH, project.Name, resource.RelativePath, resource.Name);
                        // Files go to import folder / project name / relative path / file name, so
                        // the conversion below finds the whole project under one folder.
                        var uploadResult = IppTools.UploadFile(
                            this.ippConnection,
                            stream,
                            path,
                            this.ShouldCancel,
                            this.ReportProgress1);
                        if (uploadResult.WasError)
                            throw new InstrumentChannelCommunicationException($"ERROR {uploadResult.ErrorNumber}");

                        if (uploadResult.WasCanceled)
                            this.HandlePossibleCancelRequest();

                        // Calculate new currentSize;
                        this.currentSize += this.newSize;
                    }
                }


                // Convert atmpx to atmpb.
                var atmpxPath = Path.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH, project.Name);
                var convertResult = IppTools.ConvertXmlToProject(
                    this.ippConnection,
                    atmpxPath,
                    project.Name,
                    this.ShouldCancel,
                    this.ReportProgress2);

                if (convertResult.WasError)
                {
                    if (convertResult.ErrorNumber == 12)
                    {
                        // Project already exists in the import folder.
                        return false;
                    }

                    throw new InstrumentChannelCommunicationException();
                }

                if (convertResult.WasCanceled)
                    this.HandlePossibleCancelRequest();

                this.ReportProgress(100);
                return true;
            }
        }

        /// <summary>
        /// Converts the project to the instrument's binary format locally and uploads the result
        /// into a new, uniquely named folder under the projects path, so existing projects are not
        /// replaced.
        /// </summary>
        private sealed class Binary : IppUploadProjectWorker
        {
            /// <summary>
            /// Read from the instrument info at construction and passed to XmlConvert.XmlToBin.
            /// </summary>
            readonly byte instrumentBinFormatVersion;
            readonly string instrumentFirmwareFullVersion;
            readonly string instrumentFirmwareBuildVersion;

            public Binary(IppConnection ippConnection, IciProject project, InstrumentChannel instrumentChannel, InstrumentInfo instrumentInfo)
                : base(ippConnection, project, instrumentChannel, instrumentInfo)
            {
                instrumentBinFormatVersion = GetBinFormatVersion(instrumentInfo);
                instrumentFirmwareFullVersion = instrumentInfo.GetProperty(InstrumentInfo.KnownIds.FirmwareVersion).Value;
                // The build version is the text after the first colon of the firmware version:
                // A:B:C gives B, and a version without a colon gives an empty string.
                instrumentFirmwareBuildVersion = instrumentFirmwareFullVersion.Split(':').Skip(1).FirstOrDefault() ?? string.Empty;
            }

            public Binary(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel, InstrumentInfo instrumentInfo)
                : base(ippConnection, workspace, instrumentChannel, instrumentInfo)
            {
                instrumentBinFormatVersion = GetBinFormatVersion(instrumentInfo);
                instrumentFirmwareFullVersion = instrumentInfo.GetProperty(InstrumentInfo.KnownIds.FirmwareVersion).Value;
                instrumentFirmwareBuildVersion = instrumentFirmwareFullVersion.Split(':').Skip(1).FirstOrDefault() ?? string.Empty;
            }

            /// <summary>
            /// SaveToXml runs before the try because it removes its own folder on failure. binDir
            /// starts empty, so the finally block has nothing to delete if GetTempDir was never
            /// reached. A cancel at any instrument step returns false instead of calling
            /// HandlePossibleCancelRequest.
            /// </summary>
            protected override bool UploadProject(IciProject project)
            {
                string xmlDir = SaveToXml(project);
                string binDir = string.Empty;
                try
                {
                    // Prepare the target dir for binary data
                    binDir = GetTempDir();

                    // Determine bin format version which we can generate
                    var sdkBinFormatVersion = XmlConvert.GetLatestSupportedBinFormatVersion();
                    // The output format is the lower of the instrument's version and the newest
                    // one XmlConvert can produce; for example, instrument 5 and converter 7 give
                    // 5.
                    var outBinFormatVersion = Math.Min(instrumentBinFormatVersion, sdkBinFormatVersion);

                    // Convert
                    XmlConvert.XmlToBin(xmlDir, binDir, instrumentFirmwareBuildVersion, instrumentFirmwareFullVersion, outBinFormatVersion, true);

                    // name of new project in instrument's storage
                    var nameResult = GetUniqueProjectName(project);
                    // A failed or canceled folder listing stops the upload before anything is
                    // written on the instrument.
                    if (nameResult.WasError)
                        throw new InstrumentChannelCommunicationException($"ERROR {nameResult.ErrorNumber}.");
                    if (nameResult.WasCanceled)
                        return false;
                    var name = nameResult.Value;

                    // Create project directory
                    var createDirectoryResult = IppTools.CreateDirectory(this.ippConnection, IppUtility.Paths.PROJECTS_PATH, name, this.ShouldCancel);
                    if (createDirectoryResult.WasError)
                        throw new InstrumentChannelCommunicationException($"ERROR {createDirectoryResult.ErrorNumber}.");
                    if (createDirectoryResult.WasCanceled)
                        return false;

                    // Upload directory
                    var uploadResult = IppTools.UploadDirectory(this.ippConnection, Path.Combine(IppUtility.Paths.PROJECTS_PATH, name), binDir, this.ShouldCancel, this.ReportProgress);
                    // UploadDirectory reports 0–100 directly, so this path does not split progress
                    // into halves.
                    if (uploadResult.WasError)
                        throw new InstrumentChannelCommunicationException($"ERROR {uploadResult.ErrorNumber}.");
                    if (uploadResult.WasCanceled)
                        return false;
                }
                finally
                {
                    // Cleanup
                    DeleteDir(xmlDir);
                    // Runs on success, cancel and exception alike; DeleteDir swallows its own
                    // failures, so a cleanup error cannot replace an exception already in flight.
                    DeleteDir(binDir);
                }

                return true;
            }

            private string SaveToXml(IciProject project)
            {
                string targetDir = GetTempDir();
                try
                {
                    Directory.CreateDirectory(targetDir);
                    foreach (var resource in PadfxProjectBridge.DecompileProject(project))
                    {
                        var directory = targetDir;
                        if (!string.IsNullOrEmpty(resource.RelativePath))
                        {
                            directory = Path.Combine(targetDir, resource.RelativePath);
                            Directory.CreateDirectory(directory);
                        }
                        File.WriteAllBytes(Path.Combine(directory, resource.Name), resource.Read());
                    }
                }
                catch
                {
                    DeleteDir(targetDir);
                    throw;
                }
                return targetDir;
            }

            /// <summary>
            /// Lists the projects folder and picks the first name that no existing directory uses,
            /// comparing case-insensitively. On a listing error or cancel it returns those flags
            /// with an empty name.
            /// </summary>
            private IppCommandResult<string> GetUniqueProjectName(IciProject project)
            {
                var listResult = IppTools.GetFileList(ippConnection, IppUtility.Paths.PROJECTS_PATH, false, this.ShouldCancel, _ => { });
                if (listResult.WasError || listResult.WasCanceled)
                    return new IppCommandResult<string>(listResult.WasCanceled, listResult.WasError, listResult.ErrorNumber, string.Empty);

                var projectNames = new HashSet<string>(listResult.Value.Where(c => c.FileType == IppFileType.Directory).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
                string testProjectName = project.Name;
                int projectNamesCount = 0;
                while (projectNames.Contains(testProjectName))
                {
                    // The 0## format pads the counter to at least three digits. With Demo and
                    // demo_001 present, Demo and Demo_001 both collide, so Demo_002 is returned; a
                    // counter of 1000 gives Demo_1000.
                    testProjectName = $"{project.Name}_{++projectNamesCount:0##}";
                }

                return new IppCommandResult<string>(false, false, 0, testProjectName);
            }

            private string GetTempDir()
            {
                // Takes the name, without extension, of a new temporary file and uses it as a
                // folder name in the temp path. The loop retries until no folder with that name
                // exists; the folder itself is created later by its caller, not here.
                string targetDir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
                while (Directory.Exists(targetDir))
                {
                    targetDir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(Path.GetTempFileName()));
                }
                return targetDir;
            }

            /// <summary>
            /// Recursively deletes the folder only when it exists, so an empty path such as an
            /// unset binDir does nothing.
            /// </summary>
            private void DeleteDir(string dir)
            {
                if (Directory.Exists(dir))
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch (Exception) { } // We don't really care if the cleanup is not successful.
                }
            }
        }
    }
}
