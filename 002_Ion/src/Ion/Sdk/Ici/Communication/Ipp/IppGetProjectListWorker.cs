/*
 * Fetches the list of projects stored on an instrument. After a license check it sends the
 * get-list-of-projects command and turns each entry tagged PROJECT into an IciProjectInfo through
 * CreateFrom, reporting 100 percent at the end.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{

    internal class IppGetProjectListWorker : InstrumentChannelWorkerBase<IEnumerable<IciProjectInfo>>
    {
        private IppConnection ippConnection;

        private IEnumerable<IciProjectInfo> GetProjectList()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

                var result = new List<IciProjectInfo>();
                var command = IppUtility.Commands.CreateGetListOfProjectsCommand();
                // Progress during the command goes straight to ReportProgress. An error throws,
                // and cancellation is handed to HandlePossibleCancelRequest before any parsing.
                var tempResult = IppTools.SendCommand(ippConnection, command, ShouldCancel, ReportProgress);
                if (tempResult.WasError)
                {
                    throw new InstrumentChannelCommunicationException();
                }

                if (tempResult.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                try
                {
                    foreach (var current in tempResult.Value)
                    {
                        // The tag match is exact and case-sensitive, so entries with other tags,
                        // such as AUTOTEST groups, are skipped.
                        if (current.Tag == "PROJECT")
                        {
                            result.Add(IciProjectInfo.CreateFrom(current.Value));
                        }
                    }

                    ReportProgress(100);
                    return result;
                }
                catch (Exception ex)
                {
                    // A failure in CreateFrom surfaces as a communication exception that wraps the
                    // original.
                    throw new InstrumentChannelCommunicationException(ex);
                }
            });
        }

        protected override async System.Threading.Tasks.Task<IEnumerable<IciProjectInfo>> DoWork()
        {
            return GetProjectList();
        }

        public IppGetProjectListWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
