/*
 * Runs an instrument channel whose backing store is one file path, fixed when the channel is
 * constructed. Each request the channel supports returns a worker built from that same path and
 * this channel. The file-backed workers cover the online check, license check, autotest group
 * listing, download and upload. Most other operations throw NotSupportedException as soon as their
 * worker is requested, so callers get an immediate failure rather than a worker that runs. Listing
 * and download check that the file exists before creating a worker.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Tests;
using static Ion.Sdk.Ici.Channel.BlackBox;

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    internal class AtmpxChannel : InstrumentChannel
    {
        /// <summary>
        /// Set only by the constructor and shared with every worker this channel creates.
        /// </summary>
        private string filePath;
        protected override IInstrumentChannelWorker<bool> _IsOnline()
        { 
            // The online check is left entirely to the worker built on the channel's path.
            return new FileCopyWorker(filePath, this);
        }

        protected override IInstrumentChannelWorker<InstrumentInfo> _GetInstrumentInfo(bool forceRefresh)
        {
            // Unsupported requests throw at the moment the worker is requested, before any work is
            // scheduled.
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IEnumerable<Ion.Sdk.Ici.Data.Projects.IciProjectInfo>> _GetProjectList()
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<Ion.Sdk.Ici.Data.Projects.IciProject> _DownloadProject(Ion.Sdk.Ici.Data.Projects.IciProjectInfo info)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _UploadProject(Ion.Sdk.Ici.Data.Projects.IciProject project)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _UploadProject(Ion.Sdk.Idi.Workspace project)
        {
            throw new NotImplementedException();
        }

        protected override IInstrumentChannelWorker<bool> _UploadLicense(string licenseKey)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _DeleteProject(Ion.Sdk.Ici.Data.Projects.IciProjectInfo info)
        {
            throw new NotSupportedException();
        }
        
        protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciAutoSequenceGroupInfo>> _GetAutotestGroupList()
        {
            // A missing file fails here, synchronously, with FileNotFoundException. The list
            // worker checks again when it runs, so a file removed after this point gives an empty
            // list instead.
            if (!System.IO.File.Exists(filePath))
                throw new System.IO.FileNotFoundException(string.Format("File not found at {0}.",filePath)); 
            return new AutotestGroupListWorker(filePath, this);
        }

        protected override IInstrumentChannelWorker<IciAutoSequenceGroup> _DownloadAutotestGroup(Ion.Sdk.Ici.Data.AutoSequences.IciAutoSequenceGroupInfo info)
        {
            // Same early check as listing. If the file disappears before the worker runs, the
            // download worker throws a communication exception instead.
            if (!System.IO.File.Exists(filePath))
                throw new System.IO.FileNotFoundException(string.Format("File not found at {0}.", filePath));
            return new AtmpxDownloadAutotestGroupWorker(filePath, info, this);
        }

        protected override IInstrumentChannelWorker<string> _UploadAutotestGroup(IciAutoSequenceGroup autosequenceGroup)
        {
            // Upload does no existence check, since it may be the step that writes the file.
            return new AtmpxUploadAutotestGroupWorker(filePath, autosequenceGroup, this);
        }

        protected override IInstrumentChannelWorker<string> _UploadAutosequenceGroup(Ion.Sdk.Idi.AutoSequenceGroup autoSequenceGroup)
        {
            // The SDK group type goes to the same upload worker, through its other constructor.
            return new AtmpxUploadAutotestGroupWorker(filePath, autoSequenceGroup, this);
        }

        protected override IInstrumentChannelWorker<bool> _SelectAutotestGroup(string autotestGroupName)
        {
            throw new NotSupportedException();
        }

        protected override IBlackBoxResultWorker<IciSingleTest> _StartSingleTest(IciSingleTest test, ISingleTestConfiguration configuration)
        {
            throw new NotSupportedException();
        }
    
        protected override IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest> _StartAutoSequence(string name, IAutoSequenceConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
        {
            throw new NotImplementedException();
        }

        protected override ProtocolType _CommunicationProtocol
        {
            get
            {
                // Identifies this channel as using the Atmpx protocol.
                return ProtocolType.Atmpx;
            }
        }

        protected override IInstrumentChannelWorker<bool> _IsLicensed()
        {
          // The license answer comes from the worker and does not depend on the instrument.
          return new AtmpxLicenseCheckWorker(filePath,this);
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciPvModule>> _DownloadPvModules()
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<IciPvModule> pvModules)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _UploadCustomList(Data.CustomList.IciCustomList customList)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<Data.CustomList.IciCustomList> _DownloadCustomList()
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<string> _DownloadLogs(string targetDir)
        {
            throw new NotSupportedException();
        }

        public AtmpxChannel(string filePath) : base()
        {
            this.filePath = filePath;
        }

     
    }
    
}
