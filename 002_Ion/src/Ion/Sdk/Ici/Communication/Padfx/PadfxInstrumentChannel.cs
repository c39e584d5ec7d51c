/*
 * Exposes a project file on disk as an instrument channel, reporting the Padfx protocol. Each
 * operation the file supports returns a new worker built from the stored file path and this
 * channel: online check, license check, project list, project download, and upload of a project or
 * a workspace. The work runs in the worker, not in the override. Every other operation throws
 * NotSupportedException as soon as its worker is requested, so callers fail before any work
 * starts.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.Tests;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal class PadfxInstrumentChannel : InstrumentChannel
    {
        /// <summary>
        /// Set once by the constructor and passed to every worker this channel creates.
        /// </summary>
        private string filePath;

        /// <summary>
        /// A new worker is created on each call, so no result is cached between calls.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _IsOnline()
        {
            return new OnlineCheckWorker(filePath, this);
        }

        /// <summary>
        /// Unsupported operations throw here, in the factory method, rather than returning a worker
        /// that fails later.
        /// </summary>
        protected override IInstrumentChannelWorker<InstrumentInfo> _GetInstrumentInfo(bool forceRefresh)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciProjectInfo>> _GetProjectList()
        {
            // Lists the projects available in the file at the stored path.
            return new PadfxGetProjectListWorker(filePath, this);
        }

        protected override IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info)
        {
            // The requested info goes to the worker, which uses only its name to rename the
            // project compiled from the file.
            return new PadfxDownloadProjectWorker(filePath, info, this);
        }

        protected override IInstrumentChannelWorker<bool> _UploadProject(IciProject project)
        {
            // Uploads a single project to the file at the stored path.
            return new PadfxUploadProjectWorker(filePath, project, this);
        }

        protected override IInstrumentChannelWorker<bool> _UploadProject(Workspace workspace)
        {
            // Same worker type as the single-project overload, built from a workspace instead of a
            // project.
            return new PadfxUploadProjectWorker(filePath, workspace, this);
        }

        protected override IInstrumentChannelWorker<bool> _UploadLicense(string licenseKey)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciAutoSequenceGroupInfo>> _GetAutotestGroupList()
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IciAutoSequenceGroup> _DownloadAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<string> _UploadAutotestGroup(IciAutoSequenceGroup autosequenceGroup)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<string> _UploadAutosequenceGroup(AutoSequenceGroup autoSequenceGroup)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _SelectAutotestGroup(string autotestGroupName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Identifies this channel as using the Padfx protocol.
        /// </summary>
        protected override ProtocolType _CommunicationProtocol => ProtocolType.Padfx;

        protected override IInstrumentChannelWorker<bool> _IsLicensed()
        {
            // Delegates the license query to a worker built from the same file path.
            return new LicenseCheckWorker(filePath, this);
        }

        protected override IBlackBoxResultWorker<IciSingleTest> _StartSingleTest(IciSingleTest test, Channel.BlackBox.ISingleTestConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        protected override IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>,IciSingleTest> _StartAutoSequence(string name, Channel.BlackBox.IAutoSequenceConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciPvModule>> _DownloadPvModules()
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<IciPvModule> pvModules)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _UploadCustomList(IciCustomList customList)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IciCustomList> _DownloadCustomList()
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<string> _DownloadLogs(string targetDir)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Internal constructor, so only code in this assembly can create a file-backed channel.
        /// </summary>
        internal PadfxInstrumentChannel(string filePath)
        {
            this.filePath = filePath;
        }
    }
}
