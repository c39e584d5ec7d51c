/*
 * Base for standard-protocol instrument channels that maps each channel operation to a worker.
 * Presence, license, project-list and instrument-info requests get Standard workers that share
 * this channel and its inherited IppConnection. Autotest groups, autosequence uploads, single
 * tests and autosequence runs throw NotSupportedException. Derived classes can override
 * DownloadToRawVintageData to supply raw data.
 */
namespace Ion.Sdk.Ici.Communication.Standard
{
    using Ion.Sdk.Ici.Communication.Standard;
    using Ion.Sdk.Ici.Data.AutoSequences;
    using Ion.Sdk.Ici.Data.Projects;
    using Ion.Sdk.Ici.Data.Tests;
    using Ion.Sdk.Ipp;
    using System;
    using System.Collections.Generic;

    internal abstract class StandardInstrumentChannelBase : SerialInstrumentChannelBase
    {
        #region Public Methods

        #region Overriden from InstrumentChannelBase

        /// <summary>
        /// Each call creates a fresh worker; no worker is kept between calls.
        /// </summary>
        protected override IInstrumentChannelWorker<bool> _IsOnline()
        {
            return new StandardPresenceCheckWorker(IppConnection, this);
        }

        protected override IInstrumentChannelWorker<bool> _IsLicensed()
        {
            return new StandardLicenseCheckWorker(IppConnection, this);
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciProjectInfo>> _GetProjectList()
        {
            return new StandardGetProjectListWorker(this);
        }

        protected override IInstrumentChannelWorker<IEnumerable<IciAutoSequenceGroupInfo>> _GetAutotestGroupList()
        {
            // The exception is thrown when the worker is requested, so callers fail before any
            // work is scheduled rather than when it would run.
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<IciAutoSequenceGroup> _DownloadAutotestGroup(IciAutoSequenceGroupInfo info)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<string> _UploadAutotestGroup(IciAutoSequenceGroup autosequencegroup)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<bool> _SelectAutotestGroup(string autotestGroupName)
        {
            throw new NotSupportedException();
        }

        protected override IInstrumentChannelWorker<string> _UploadAutosequenceGroup(Idi.AutoSequenceGroup autosequenceGroup)
        {
            throw new NotSupportedException();
        }

        protected override IBlackBoxResultWorker<IciSingleTest> _StartSingleTest(IciSingleTest test, Channel.BlackBox.ISingleTestConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both black-box entry points, single test and auto sequence, are rejected the same way as
        /// the autotest-group operations above.
        /// </summary>
        protected override IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest> _StartAutoSequence(string name, Channel.BlackBox.IAutoSequenceConfiguration configuration)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion

        #region Protected Methods

        #region Overriden from InstrumentChannelBase

        internal override IInstrumentChannelWorker<InstrumentInfo> __GetInstrumentInfo()
        {
            return new StandardGetInstrumentInfoWorker(IppConnection, this);
        }

        /// <summary>
        /// Virtual so that a concrete standard channel can return raw data as a pair of string
        /// lists. The base rejects the call.
        /// </summary>
        internal virtual IInstrumentChannelWorker<Tuple<List<string>, List<string>>> DownloadToRawVintageData()
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion


        #region Constructor

        /// <summary>
        /// Both arguments go unchanged to the base class chain, which provides the IppConnection
        /// used by the workers above.
        /// </summary>
        internal StandardInstrumentChannelBase(IppConnection ippConnection, InstrumentInfo instrumentInfo) : base(ippConnection, instrumentInfo)
        {
        }

        #endregion
    }
}
