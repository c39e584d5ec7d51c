/*
 * Declares the operations an instrument channel offers. Each operation returns a worker typed by
 * its result rather than the result itself, so callers drive or await that worker to get the
 * value. Some workers are created synchronously and others come wrapped in a Task. Close ends use
 * of the channel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici
{
    public interface IInstrumentChannel
    {
        ProtocolType CommunicationProtocol { get; }

        IInstrumentChannelWorker<IInstrumentInfo> GetInstrumentInfo(bool forceRefresh);

        /// <summary>
        /// Deletions come back as a Task of a worker, as do group and workspace downloads and the
        /// PV module and custom list uploads.
        /// </summary>
        Task<IInstrumentChannelWorker<bool>> DeleteWorkspace(WorkspaceInfo workspace);

        Task<IInstrumentChannelWorker<AutoSequenceGroup>> DownloadAutoSequenceGroup(AutoSequenceGroupInfo info);

        Task<IInstrumentChannelWorker<Workspace>> DownloadWorkspace(WorkspaceInfo info);

        IInstrumentChannelWorker<IEnumerable<AutoSequenceGroupInfo>> GetAutoSequenceGroupList();

        IInstrumentChannelWorker<IEnumerable<WorkspaceInfo>> GetWorkspaceList();

        IInstrumentChannelWorker<bool> IsLicensed();

        IInstrumentChannelWorker<bool> IsOnline();

        IInstrumentChannelWorker<bool> UploadLicense(string licenseKey);

        Task<IInstrumentChannelWorker<bool>> DeleteAutoSequenceGroup(AutoSequenceGroupInfo group);

        IInstrumentChannelWorker<string> UploadAutoSequenceGroup(AutoSequenceGroup group);

        /// <summary>
        /// The group is selected by its name string rather than by an info object.
        /// </summary>
        IInstrumentChannelWorker<bool> SelectAutoSequenceGroup(string autoSequenceGroup);

        IInstrumentChannelWorker<bool> UploadWorkspace(Workspace workspace);

        IInstrumentChannelWorker<int> GetMaxPvModulesAllowed();

        IInstrumentChannelWorker<IEnumerable<PvModule>> DownloadPvModules();

        Task<IInstrumentChannelWorker<bool>> UploadPvModules(IEnumerable<PvModule> pvModules);

        Task<IInstrumentChannelWorker<bool>> UploadCustomList(CustomList customList);

        IInstrumentChannelWorker<CustomList> DownloadCustomList();

        IInstrumentChannelWorker<string> DownloadLogs(string targetDir);

        void Close();
    }
}
