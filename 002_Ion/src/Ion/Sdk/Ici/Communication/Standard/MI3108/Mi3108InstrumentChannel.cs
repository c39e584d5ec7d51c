/*
 * Adapts the standard instrument channel to the MI3108 protocol by handing each operation to a
 * worker built from the channel's IppConnection, or refusing it outright. Project download,
 * project and workspace upload, raw data reading and PV module download and upload each get a
 * dedicated worker. Deleting projects or autotest groups, licence upload and custom list transfer
 * throw NotSupportedException. The PV module limit and log download return fixed values wrapped in
 * ResultWorker.
 */
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108
{
    class Mi3108InstrumentChannel : StandardInstrumentChannelBase
    {
        protected override IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info)
        {
            return new ProjectLoadWorker(this.IppConnection, info, this);
        }

        protected override IInstrumentChannelWorker<bool> _UploadProject(IciProject project)
        {
            return new Mi3108ProjectSendWorker(this.IppConnection, project, this);
        }

        /// <summary>
        /// Workspace and single-project uploads share Mi3108ProjectSendWorker, so both go through the same
        /// upload path.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _UploadProject(Workspace workspace)
        {
            return new Mi3108ProjectSendWorker(this.IppConnection, workspace, this);
        }
        protected override IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info)
        {
            // The exception is thrown when the worker is requested, so callers fail at once
            // instead of receiving a worker that fails later.
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            throw new NotSupportedException();
        }

        protected override ProtocolType _CommunicationProtocol
        {
            get { return ProtocolType.MI3108; }
        }

        internal override IInstrumentChannelWorker<Tuple<List<string>, List<string>>> DownloadToRawVintageData()
        {
            return new InstrumentDataReader(this.IppConnection, this);
        }

        internal override IInstrumentChannelWorker<bool> __UploadLicense(string licenseKey)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
        {
            // The limit of 20 is a constant in this code; no query is made over the connection to
            // obtain it.
            return new ResultWorker<int>(this, 20);
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciPvModule>> _DownloadPvModules()
        {
            return new PvModuleLoader(IppConnection, this);
        }

        protected override IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<IciPvModule> pvModules)
        {
            return new PvModuleWorker(IppConnection, this, pvModules);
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
            // targetDir is ignored and the worker's result is null, so callers must treat a null
            // path as no logs downloaded.
            return new ResultWorker<string>(this, null);
        }

        /// <summary>
        /// Holds no state of its own; every worker above gets the base class's IppConnection plus
        /// this channel.
        /// </summary>
        internal Mi3108InstrumentChannel(Ion.Sdk.Ipp.IppConnection ippConnection, InstrumentInfo instrumentInfo)
            : base(ippConnection, instrumentInfo)
        {
        }
    }
}
