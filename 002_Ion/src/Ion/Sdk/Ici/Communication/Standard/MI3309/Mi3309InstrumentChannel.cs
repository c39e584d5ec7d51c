namespace Ion.Sdk.Ici.Communication.Standard.MI3309
{
    using Ion.Sdk.Ici.Communication.Standard.MI3309.Workers;
    using Ion.Sdk.Ici.Data.AutoSequences;
    using Ion.Sdk.Ici.Data.CustomList;
    using Ion.Sdk.Ici.Data.InstrumentSpecific.Delta;
    using Ion.Sdk.Ici.Data.Modules;
    using Ion.Sdk.Ici.Data.Projects;
    using Ion.Sdk.Ipp;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a communication channel for MI3309 instruments.
    /// </summary>
    /// <seealso cref="Ion.Sdk.Ici.Communication.Standard.StandardInstrumentChannelBase" />
    internal class Mi3309InstrumentChannel : StandardInstrumentChannelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Mi3309InstrumentChannel"/> class.
        /// </summary>
        /// <param name="ippConnection">The <see cref="IppConnection"/> instance.</param>
        /// <param name="instrumentInfo">The instrument information.</param>
        internal Mi3309InstrumentChannel(IppConnection ippConnection, InstrumentInfo instrumentInfo)
            : base(ippConnection, instrumentInfo)
        {
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info)
        {
            // The worker gets both the shared connection and this channel, so the download runs
            // over the channel's own link.
            return new Mi3309DownloadProjectWorker(this.IppConnection, info, this);
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _UploadProject(IciProject project)
        {
            // Project upload is not offered here; callers get NotSupportedException at once
            // instead of a worker, so they must catch it or check the model first.
            throw new System.NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _UploadProject(Idi.Workspace workspace)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info)
        {
            // Deletion throws the same way, so nothing on the instrument is removed through this
            // channel.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            // Generic auto-sequence group deletion throws; auto tests on this model go through the
            // delta methods below.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override ProtocolType _CommunicationProtocol => ProtocolType.MI3309;

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
        {
            // Returns a finished worker holding 0 instead of throwing. Callers that ask for the PV
            // module limit get "none" while the PV module transfers below still throw.
            return new ResultWorker<int>(this, 0);
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<IEnumerable<IciPvModule>> _DownloadPvModules()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<IciPvModule> pvModules)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _UploadCustomList(IciCustomList customList)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<IciCustomList> _DownloadCustomList()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<string> _DownloadLogs(string targetDir)
        {
            // Completes with a null result instead of throwing, so callers of log download must
            // handle a null string.
            return new ResultWorker<string>(this, null);
        }

        #region InstrumentChannelRawVintageDataBase

        /// <inheritdoc />
        internal override IInstrumentChannelWorker<Tuple<List<string>, List<string>>> DownloadToRawVintageData()
        {
            // The worker yields two string lists as a tuple; no parsing into project objects
            // happens at this point.
            return new Workers.Mi3309DownloadProjectAsRawVintageDataWorker(this.IppConnection, this);
        }

        #endregion

        #region internal methods

        /// <inheritdoc />
        internal override IInstrumentChannelWorker<bool> __UploadLicense(string licenseKey)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Downloads the delta automation group from the connected instrument.
        /// </summary>
        /// <returns>The worker object that performs the operation.</returns>
        public IInstrumentChannelWorker<Tuple<List<string>, List<DeltaAutoTest>>> DownloadDeltaAutoTestGroup()
        {
            // The result pairs a list of strings with the parsed DeltaAutoTest entries, both built
            // by the worker.
            return new Mi3309DownloadAutoTestGroupWorker(this.IppConnection, this);
        }

        /// <summary>
        /// Uploads the specified delta automation group to the connected instrument.
        /// </summary>
        /// <param name="deltaAutoTests">The list of driver delta automation group.</param>
        /// <returns>The worker object that performs the operation.</returns>
        public IInstrumentChannelWorker<bool> UploadDeltaAutoTestGroup(List<DeltaAutoTest> deltaAutoTests)
        {
            // The list is handed to the worker as given, with no null or empty check at this
            // level.
            return new MI3309UploadAutoTestGroupWorker(this.IppConnection, deltaAutoTests, this);
        }

        #endregion
    }
}
