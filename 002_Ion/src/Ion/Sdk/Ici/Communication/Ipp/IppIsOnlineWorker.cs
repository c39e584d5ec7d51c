/*
 * Checks whether an instrument responds by sending the IPP is-present command, and treats any
 * return from SendCommand as online.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppIsOnlineWorker : InstrumentChannelWorkerBase<bool>
    {
        private IppConnection ippConnection;

        private bool IsOnline()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                IppCommand command = IppUtility.Commands.CreateIsPresentCommand();

                // The bare catch turns every exception inside the lambda into false, including one
                // thrown by HandlePossibleCancelRequest. The error flag of the result is not read,
                // so only an exception means offline.
                try
                {
                    var result = IppTools.SendCommand(ippConnection, command, ShouldCancel);

                    if (result.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    ReportProgress(100);
                    return true;
                }
                catch
                {
                    // if there is an unexpected exception we return false.
                    return false;
                }
            });
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IsOnline();
        }

        public IppIsOnlineWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
