/*
 * Deletes an autotest group's directory on the instrument over an IPP connection and yields
 * whether the delete succeeded. DoWork runs DeleteProject synchronously. Inside
 * IppTools.UseIppCommunication, DeleteProject checks the license first, then deletes
 * autotestInfo.FullPath with the worker's cancel check.
 */
using Ion.Sdk.Ipp;
using Ion.Sdk.Ici.Data.AutoSequences;


namespace Ion.Sdk.Ici.Communication.Ipp
{
    class IppDeleteAutotestWorker : InstrumentChannelWorkerBase<bool>
    {
        IppConnection ippConnection;
        IciAutoSequenceGroupInfo autotestInfo;

        public IppDeleteAutotestWorker(IppConnection ippConnection, IciAutoSequenceGroupInfo autotestInfo, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.autotestInfo = autotestInfo;
        }

        bool DeleteProject(IciAutoSequenceGroupInfo autotestInfo)
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) =>
            {
                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

                IppCommandResult<bool> result = IppTools.DeleteDirectory(ippConnection, autotestInfo.FullPath, ShouldCancel);
                if(result.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                // Progress reaches 100 before the result is read, so a failed delete still
                // finishes the progress report; the call yields false only when WasError is set.
                ReportProgress(100);

                if(result.WasError)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            });
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return DeleteProject(autotestInfo);
        }
    }
}
