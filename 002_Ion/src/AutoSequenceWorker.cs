using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ipp;
using InstrumentInfo = Ion.Sdk.Ici.InstrumentInfo;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.AutoSequences;

/// <summary>
/// Worker in charge of transferring projects to a certain instrument as provided
/// </summary>
internal class AutoSequenceWorker : IppInstrumentChannelWorkerBase<string>
{

    /// <summary>
    /// Create a new instance of <see cref="AutoSequenceWorker" />
    /// </summary>
    /// <param name="connection">
    /// The connection
    /// </param>
    /// <param name="group">
    /// The AutoSequenceGroup.
    /// </param>
    /// <param name="instrumentChannel">
    /// The instrumentChannel that is running this worker.
    /// </param>
    /// <exception cref="System.ArgumentNullException">
    /// If group is null.
    /// </exception>
    public AutoSequenceWorker(IppConnection connection, IciAutoSequenceGroup group, InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        _connection = connection;
        this.Group = group ?? throw new ArgumentNullException("group", "project is null");
    }

    /// <summary>
    /// Create a new instance of <see cref="AutoSequenceWorker" />
    /// </summary>
    /// <param name="connection">
    /// The connection
    /// </param>
    /// <param name="autoSequenceGroup">
    /// The IDI AutoSequenceGroup.
    /// </param>
    /// <param name="instrumentChannel">
    /// The instrumentChannel that is running this worker.
    /// </param>
    /// <exception cref="System.ArgumentNullException">
    /// If autoSequenceGroup is null.
    /// </exception>
    public AutoSequenceWorker(IppConnection connection, AutoSequenceGroup autoSequenceGroup, InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        _connection = connection;
        this.AutoSequenceGroup = autoSequenceGroup ?? throw new ArgumentNullException("autoSequenceGroup", "project is null");
    }

    // progress must be handled differently in this case, because we need to report progress on a per file basis across numerous 
    // unknown files (we don't actually know where we are as part of the overall progress).
    private void HandleProgressUpload(int value)
    {
    
        long totalFileKBytes = this._progressUploadTotalKBytes;
        long completedKBytes = this._progressUploadCompletedKBytes;
        long fileKBytes = this._progressUploadKB;
        long d1 = totalFileKBytes == 0 ? 100L : 100L * (value * fileKBytes / 100L + completedKBytes) / totalFileKBytes;
        ReportProgress((int)d1 / 2);
    }

    private void HandleProgressDecompile(int i)
    {
        ReportProgress(50 + (i / 2));
    }

    protected override async Task<string> DoWork()
    {
        if (Group == null)
        {
            Group = await ((IObjectInitializer<IciAutoSequenceGroup>)this.AutoSequenceGroup).ToObjectAsync();
        }

        return await SendGroupToInstrument(Group);
    }

    private IppConnection _connection;
    private IciAutoSequenceGroup Group;
    private AutoSequenceGroup AutoSequenceGroup;
    private long _progressUploadTotalKBytes;
    private long _progressUploadCompletedKBytes;
    private long _progressUploadKB;

    private Task<string> SendGroupToInstrument(IciAutoSequenceGroup group)
    {
        Task<string> task = IppTools.UseIppCommunication(_connection, async (connection) =>
        {
            IppTools.CheckLicense(connection, ShouldCancel, HandlePossibleCancelRequest);

            OpenDownloadUploadMenu(connection);

            // get the instrument information (profile code)
            var insInfoResult = IppTools.GetInstrumentInfo(connection, ShouldCancel, null);

            if (insInfoResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            var insInfo = insInfoResult.Value;

            var profileCode = insInfo.GetProperty(InstrumentInfo.KnownIds.ProfileCode)?.Value;

            if (profileCode == null)
            {
                throw new NullReferenceException("Profile code could not be determined");
            }

            // find the instrumentVariantInfo
            var instrumentVariantInfo = DataDisplayInfos.InstrumentVariantInfoList.FirstOrDefault(i => i.Code == profileCode);

            if (instrumentVariantInfo == null)
            {
                throw new UnsupportedInstrumentException(profileCode);
            }

            if (!instrumentVariantInfo.SimpleRegionInfoList.Exists(r => r.Id == group.MasterRegionId))
                throw new UnsupportedRegionException(group.MasterRegionId, group.ChildRegionId);
            var regionInfo = instrumentVariantInfo.SimpleRegionInfoList.First(r => r.Id == group.MasterRegionId);
            if (regionInfo.GetChildRegions().All(i => i != group.ChildRegionId))
                throw new UnsupportedRegionException(group.MasterRegionId, group.ChildRegionId);

            // remove projects from import path
            var deleteResult = IppTools.DeleteDirectoryAll(connection, IppUtility.Paths.IMPORT_PROJECT_PATH, ShouldCancel, null);

            if (deleteResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            // decompile project locally and get all files
            var allProjectFiles = (await AtmpxTranslator.DecompileAsync(group)).ToList();

            _progressUploadTotalKBytes = allProjectFiles.Sum(f => f.Length);
            this._progressUploadCompletedKBytes = 0;

            // and save each file in the instrument
            foreach (var projectFile in allProjectFiles)
            {
                byte[] fileContents = await projectFile.ReadAsync();

                using (var memStream = new MemoryStream(fileContents))
                {
                    // remember the size of the current file
                    _progressUploadKB = projectFile.Length;

                    string destinationFilename = IppUtility.Paths.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH,
                        group.Name,
                        projectFile.RelativePath,
                        projectFile.Name);

                    var uploadResult = IppTools.UploadFile(
                            ippConnection: connection,
                            inputStream: memStream,
                            destinationPath: destinationFilename,
                            shouldCancelMethod: ShouldCancel,
                            reportProgressMethod: HandleProgressUpload);

                    if (uploadResult.WasError)
                    {
                        throw new InstrumentChannelCommunicationException((Exception)null);
                    }

                    if (uploadResult.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    _progressUploadCompletedKBytes = _progressUploadCompletedKBytes + _progressUploadKB; // keep track of how many kbytes we've uploaded
                }
            }

            var projectWorkspaceDirectory = IppUtility.Paths.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH, group.Name);

            var convertResult = IppTools.ConvertXmlToAutotestGroup(
                    ippConnection: connection,
                    sourcePath: projectWorkspaceDirectory,
                    autosequenceGroupName: group.Name,
                    isProfileAutotest: false,
                    shouldCancelMethod: ShouldCancel,
                    reportProgressMethod: HandleProgressDecompile);

            if (convertResult.WasError)
            {
                if (convertResult.ErrorNumber == 12)
                {
                    return null;
                }

                throw new InstrumentChannelCommunicationException((Exception)null);
            }

            if (convertResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            string reportPath = string.Empty;

            // parse the reportpath, instrument should give it to us
            var messageMatcher = Regex.Match(convertResult.Value ?? string.Empty, IppCallbackMessages.ReportMessages.GetMessageRegex(IppCallbackMessages.ReportMessages.TimeLapsePath));

            if (messageMatcher.Success)
            {
                reportPath = messageMatcher.Groups[1].Value;
            }

            ReportProgress(100);

            return reportPath;
        });

        return task;
    }
}
