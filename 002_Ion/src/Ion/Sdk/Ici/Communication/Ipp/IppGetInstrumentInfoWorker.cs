/*
 * Reads the instrument's identification through IPP. DoWork calls GetInstrumentInfo, which passes
 * the stored connection and a lambda to IppTools.UseIppCommunication. The lambda queries
 * IppTools.GetInstrumentInfo with the cancel check and no progress callback, passes a cancelled
 * result to HandlePossibleCancelRequest, reports 100 percent and returns the result's value.
 */
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    using Ion.Sdk.Ipp;

    internal class IppGetInstrumentInfoWorker : InstrumentChannelWorkerBase<InstrumentInfo>
    {
        private IppConnection ippConnection;

        private Task<InstrumentInfo> GetInstrumentInfo() =>
            IppTools.UseIppCommunication<InstrumentInfo>(this.ippConnection,
                                                         pippConnection =>
                                                         {
                                                             var result = IppTools.GetInstrumentInfo(pippConnection, this.ShouldCancel, null);
                                                             // Only cancellation is checked here, and progress
                                                             // goes straight to 100 because the query was given
                                                             // no progress callback.
                                                             if (result.WasCanceled)
                                                                 this.HandlePossibleCancelRequest();

                                                             this.ReportProgress(100);

                                                             return Task.FromResult(result.Value);
                                                         });

        protected override Task<InstrumentInfo> DoWork() =>
            this.GetInstrumentInfo();

        public IppGetInstrumentInfoWorker(IppConnection ippConnection,
                                          InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
