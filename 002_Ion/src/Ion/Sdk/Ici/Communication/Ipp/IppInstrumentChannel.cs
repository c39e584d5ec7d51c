/*
 * Maps each operation of the serial instrument channel base class onto a worker object that talks
 * IPP through the connection given to the constructor. Every override only constructs a worker,
 * passing the IppConnection member and the channel itself, and returns it without running it, so
 * no instrument traffic happens inside these methods. The base constructor runs first; then debug
 * messages are switched off on that same connection. The IIppInstrumentChannel interface exposes
 * the connection through an explicit member.
 */
using System.Collections.Generic;

using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ipp;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    /// <summary>
    /// Instrument channel communicating with the instrument over the IPP protocol.
    /// </summary>
    internal class IppInstrumentChannel
        : SerialInstrumentChannelBase
        , IIppInstrumentChannel
    {
        #region --- _IsOnline ---
        /// <summary>
        /// The bool worker answers whether the instrument is present; the caller decides when to
        /// run it.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _IsOnline()
        {
            return new PresenceCheckWorker(IppConnection, this);
        }
        #endregion

        #region --- _GetProjectList ---
        /// <summary>
        /// The worker yields project summaries (IciProjectInfo), which the download and delete
        /// methods below take as their input.
        /// </summary>
        protected override IInstrumentChannelWorker<IEnumerable<IciProjectInfo>> _GetProjectList()
        {
            return new IppProjectListWorker(IppConnection, this);
        }
        #endregion

        #region --- _DownloadProject ---
        /// <summary>
        /// Built through the static factory ProjectExportWorker.Create rather than a constructor,
        /// with the info passed through unchanged.
        /// </summary>
        protected override IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info)
        {
            return ProjectExportWorker.Create(IppConnection, info, this);
        }
        #endregion

        #region --- _UploadProject ---
        /// <summary>
        /// Overload for a single project; the workspace overload below uses the other factory
        /// method of the same worker class.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _UploadProject(IciProject project)
        {
            return InstrumentImportWorker.CreateForProject(IppConnection, project, this);
        }

        /// <summary>
        /// C# picks between the two overloads by the argument's compile-time type, so passing a
        /// Workspace always reaches CreateForWorkspace.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _UploadProject(Workspace workspace)
        {
            return InstrumentImportWorker.CreateForWorkspace(IppConnection, workspace, this);
        }
        #endregion

        #region --- _DeleteProject ---
        /// <summary>
        /// Deletion is keyed by the same IciProjectInfo that the list worker produces.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info)
        {
            return new ProjectCleanupWorker(IppConnection, info, this);
        }
        #endregion

        #region --- _DeleteAutotestGroup ---
        /// <summary>
        /// Deletes a specified auto test group from the instrument
        /// </summary>
        /// <returns>true if the autotest was deleted</returns>
        protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            // Deleting a group uses AutoSequenceGroupWorker, while downloading one uses
            // AutoSequenceGroupExportWorker. Swapping these two would run the other operation.
            return new AutoSequenceGroupWorker(IppConnection, info, this);
        }
        #endregion

        #region --- _GetAutotestGroupList ---
        /// <summary>
        /// The IciAutoSequenceGroupInfo items this worker yields are the input for the delete and
        /// download methods.
        /// </summary>
        protected override IInstrumentChannelWorker<IEnumerable<IciAutoSequenceGroupInfo>> _GetAutotestGroupList()
        {
            return new AutoSequenceGroupsWorker(IppConnection, this);
        }
        #endregion

        #region --- _DownloadAutotestGroup ---
        /// <summary>
        /// Returns the full IciAutoSequenceGroup, unlike the list worker, which returns only info
        /// objects.
        /// </summary>
        protected override IInstrumentChannelWorker<IciAutoSequenceGroup> _DownloadAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            return new AutoSequenceGroupExportWorker(IppConnection, info, this);
        }
        #endregion

        #region --- _UploadAutotestGroup ---

        /// <summary>
        /// Uploads an autotest group into the current project
        /// </summary>
        /// <param name="autosequenceGroup">the IciAutoSequenceGroup to be uploaded</param>
        /// <returns>the uploaded  group name</returns>
        protected override IInstrumentChannelWorker<string> _UploadAutotestGroup(IciAutoSequenceGroup autosequenceGroup)
        {
            // Both upload overloads build an AutoSequenceWorker; this one passes the
            // IciAutoSequenceGroup type.
            return new AutoSequenceWorker(IppConnection, autosequenceGroup, this);
        }

        /// <summary>
        /// Same worker as above, but constructed from the Idi.AutoSequenceGroup type, so
        /// AutoSequenceWorker needs a constructor for each group type.
        /// </summary>
        protected override IInstrumentChannelWorker<string> _UploadAutosequenceGroup(Idi.AutoSequenceGroup autosequenceGroup)
        {
            return new AutoSequenceWorker(IppConnection, autosequenceGroup, this);
        }
        #endregion

        #region --- _SelectAutotestGroup ---
        /// <summary>
        /// Selection is by group name, the same string the upload workers return.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _SelectAutotestGroup(string autotestGroupName)
        {
            return new AutotestGroupWorker(IppConnection, autotestGroupName, this);
        }
        #endregion

        #region --- _CommunicationProtocol ---
        /// <summary>
        /// Constant, so this channel always reports Ipp no matter which connection it holds.
        /// </summary>
        protected override ProtocolType _CommunicationProtocol
        {
            get
            {
                return ProtocolType.Ipp;
            }
        }
        #endregion

        #region --- _IsLicensed ---
        /// <summary>
        /// Only builds the license check worker; a license key is sent through __UploadLicense.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _IsLicensed()
        {
            return new IppLicenseCheckWorker(IppConnection, this);
        }
        #endregion

        #region --- __GetInstrumentInfo ---

        /// <summary>
        /// Declared internal rather than protected, so code elsewhere in the assembly can call it
        /// as well as subclasses.
        /// </summary>
        internal override IInstrumentChannelWorker<InstrumentInfo> __GetInstrumentInfo()
        {
            return new IppGetInstrumentInfoWorker(IppConnection, this);
        }
        #endregion

        #region --- _StartSingleTest ---
        /// <summary>
        /// Returns a black-box result worker for one IciSingleTest rather than a plain channel
        /// worker; the configuration is passed through unchanged.
        /// </summary>
        protected override IBlackBoxResultWorker<IciSingleTest> _StartSingleTest(IciSingleTest test, Channel.BlackBox.ISingleTestConfiguration configuration)
        {
            return new SingleTestChannel(IppConnection, this, test, configuration);
        }
        #endregion

        #region --- _StartAutoSequence ---
        /// <summary>
        /// The step worker is typed on both the overall BlackBoxAutoSequenceResult and the per-step
        /// IciSingleTest; the sequence is chosen by name.
        /// </summary>
        protected override IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest> _StartAutoSequence(string name, Channel.BlackBox.IAutoSequenceConfiguration configuration)
        {
            return new BlackBoxAutoSequenceWorker(IppConnection, this, name, configuration);
        }
        #endregion

        #region --- __UploadLicense ---
        /// <summary>
        /// The key string is handed to the worker as given, with no checks here.
        /// </summary>
        internal override IInstrumentChannelWorker<bool> __UploadLicense(string licenseKey)
        {
            return new LicenseUploadWorker(IppConnection, licenseKey, this);
        }
        #endregion

        #region --- _GetMaxPvModules ---
        protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
        {
            // The limit and the module list come from different workers: PvModuleLimitWorker and
            // PvModulesWorker.
            return new PvModuleLimitWorker(IppConnection, this);
        }
        #endregion

        #region --- _DownloadPvModules ---
        /// <summary>
        /// Returns the module list, while the limit comes from _GetMaxPvModules.
        /// </summary>
        protected override IInstrumentChannelWorker<IEnumerable<IciPvModule>> _DownloadPvModules()
        {
            return new PvModulesWorker(IppConnection, this);
        }
        #endregion

        #region --- _UpLoadPvModules ---
        /// <summary>
        /// Upload workers take their data before the connection, unlike the other workers here, so
        /// a swapped constructor call would not match.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<IciPvModule> pvModules)
        {
            return new PvModuleUploadWorker(pvModules, IppConnection, this);
        }
        #endregion

        #region --- _UploadCustomList ---
        protected override IInstrumentChannelWorker<bool> _UploadCustomList(IciCustomList customList)
        {
            // Same argument order as the PV module upload: the data comes first, then the
            // connection.
            return new CustomListUploadWorker(customList, IppConnection, this);
        }
        #endregion

        #region --- _DownloadCustomList ---
        protected override IInstrumentChannelWorker<IciCustomList> _DownloadCustomList()
        {
            return new CustomListWorker(IppConnection, this);
        }
        #endregion

        #region --- _DownloadLogs ---
        /// <summary>
        /// The target directory is the first argument; the worker's result is a string.
        /// </summary>
        protected override IInstrumentChannelWorker<string> _DownloadLogs(string targetDir)
        {
            return new ConfigDownloadChannel(targetDir, IppConnection, this);
        }
        #endregion

        #region --- IppInstrumentChannel ---
        /// <summary>
        /// Internal, so instances are created only inside this assembly, from an open connection
        /// and instrument info.
        /// </summary>
        internal IppInstrumentChannel(IppConnection ippConnection,
                                      InstrumentInfo instrumentInfo)
            : base(ippConnection, instrumentInfo)
        {
            // Runs after the base constructor, so it acts on the connection the base has already
            // been given.
            IppTools.DisableDebugMessages(ippConnection);
        }
        #endregion

        /// <summary>
        /// Explicit interface member: it is reachable only through an IIppInstrumentChannel
        /// reference, and it calls GetIppConnection on each access instead of using the
        /// IppConnection member.
        /// </summary>
        IppConnection IIppInstrumentChannel.Connection => GetIppConnection();
    }
}
