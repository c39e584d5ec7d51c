/*
 * Lists the autotest groups on an instrument. It sends the same get-list-of-projects command as
 * IppGetProjectListWorker but keeps only entries tagged AUTOTEST. After a license check, each
 * matching entry's value is parsed by IciAutoSequenceGroupInfo.CreateFrom.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppGetAutotestGroupInfoListWorker : InstrumentChannelWorkerBase<IEnumerable<IciAutoSequenceGroupInfo>>
    {
        private IppConnection ippConnection;

        private IEnumerable<IciAutoSequenceGroupInfo> GetAutotestGroupList()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

                var result = new List<IciAutoSequenceGroupInfo>();
                var command = IppUtility.Commands.CreateGetListOfProjectsCommand();
                // A communication error throws. Cancellation goes to HandlePossibleCancelRequest
                // outside the try block below, so exceptions from it are not wrapped.
                var tempResult = IppTools.SendCommand(ippConnection, command, ShouldCancel, ReportProgress);
                if (tempResult.WasError)
                {
                    throw new InstrumentChannelCommunicationException();
                }

                if (tempResult.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                // Any exception while parsing entries is wrapped in
                // InstrumentChannelCommunicationException, so callers see a single exception type.
                try
                {
                    foreach (var current in tempResult.Value)
                    {
                        // The tag comparison is exact and case-sensitive. Other tags are ignored,
                        // and if nothing matches the result is an empty list.
                        if (current.Tag == "AUTOTEST")
                        {
                            result.Add(IciAutoSequenceGroupInfo.CreateFrom(current.Value));
                        }
                    }

                    ReportProgress(100);
                    return result;
                }
                catch (Exception ex)
                {
                    throw new InstrumentChannelCommunicationException(ex);
                }
            });
        }

        /// <summary>
        /// There is no await, so the work runs synchronously and the returned task is already
        /// complete.
        /// </summary>
        protected override async System.Threading.Tasks.Task<IEnumerable<IciAutoSequenceGroupInfo>> DoWork()
        {
            return GetAutotestGroupList();
        }

        public IppGetAutotestGroupInfoListWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
