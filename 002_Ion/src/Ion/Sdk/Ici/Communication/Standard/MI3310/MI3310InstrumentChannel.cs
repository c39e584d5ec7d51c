/*
 * Adapts the standard instrument channel base to MI3310 instruments by giving the base class a
 * worker, or an exception, for each operation. Project download is the one operation here that
 * builds a worker bound to the shared IppConnection. The maximum PV module count and log download
 * return ResultWorker objects holding the fixed values 0 and null. Project upload, project and
 * autotest group deletion, PV module and custom list transfers, and license upload throw
 * NotSupportedException as soon as they are requested.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3310
{
    using Google.FlatBuffers;
    using Ion.Sdk.Ici.Data.AutoSequences;
    using Ion.Sdk.Ici.Data.CustomList;
    using Ion.Sdk.Ici.Data.Modules;
    using Ion.Sdk.Ici.Data.Projects;
    using Ion.Sdk.Ipp;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a communication channel for MI3310 instruments.
    /// </summary>
    /// <seealso cref="Ion.Sdk.Ici.Communication.Standard.StandardInstrumentChannelBase" />
    internal class MI3310InstrumentChannel : StandardInstrumentChannelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MI3310InstrumentChannel"/> class.
        /// </summary>
        /// <param name="ippConnection">The <see cref="IppConnection"/> instance.</param>
        /// <param name="instrumentInfo">The instrument information.</param>
        internal MI3310InstrumentChannel(IppConnection ippConnection, InstrumentInfo instrumentInfo)
            : base(ippConnection, instrumentInfo)
        {
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info)
        {
            // The channel passes itself along with the connection, so the worker is tied to this
            // channel as well as to its link; the project info selects what gets downloaded.
            return new MI3310DownloadProjectWorker(this.IppConnection, info, this);
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _UploadProject(IciProject project)
        {
            // The exception is thrown before any worker exists, so callers get no worker to run
            // for this request; the workspace overload below behaves the same.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _UploadProject(Idi.Workspace workspace)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info)
        {
            // Deleting a project is refused in the same way.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        protected override ProtocolType _CommunicationProtocol => ProtocolType.MI3310;

        /// <inheritdoc />
        protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
        {
            // The capacity is reported as 0 through a ready-made result instead of an exception,
            // so callers asking for the limit still get a value.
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
            // Custom lists can be neither uploaded nor downloaded on this channel.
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
            // targetDir is not used, and the result is null rather than a path, so callers must
            // handle a null result.
            return new ResultWorker<string>(this, null);
        }

        #region internal methods

        /// <inheritdoc />
        internal override IInstrumentChannelWorker<bool> __UploadLicense(string licenseKey)
        {
            // License upload is refused like the other unsupported operations.
            throw new NotSupportedException();
        }

        #endregion
    }
}
