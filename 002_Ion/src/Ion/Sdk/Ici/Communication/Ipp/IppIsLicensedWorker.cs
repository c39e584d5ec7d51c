/*
 * Asks the instrument over IPP whether it is licensed and returns the reported flag. Cancellation
 * is passed to HandlePossibleCancelRequest, and progress is marked complete.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppIsLicensedWorker : InstrumentChannelWorkerBase<bool>
    {
        private IppConnection ippConnection;

        private bool IsLicensed()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var result = IppTools.IsLicensed(ippConnection, ShouldCancel);

                if (result.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                ReportProgress(100);
                // Only the cancel flag is acted on before the value is returned.
                return result.Value;
            });
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IsLicensed();
        }

        public IppIsLicensedWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
