/*
 * Returns a serial channel's instrument info, reusing the copy cached on the channel unless none
 * is cached or a refresh is forced. A refresh clears the cache, runs the channel's raw info worker
 * and stores its result only when it is non-null, so a failed read leaves the cache null and null
 * is returned.
 */
using System.Threading.Tasks;

using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication
{
    internal class SerialGetInstrumentInfoWorker : InstrumentChannelWorkerBase<InstrumentInfo>
    {
        private readonly IppConnection ippConnection;

        private readonly SerialInstrumentChannelBase serialInstrumentChannel;
        private readonly bool forceRefresh;

        protected async override Task<InstrumentInfo> DoWork()
        {
            return await GetInstrumentInfo();
        }

        async Task<InstrumentInfo> GetInstrumentInfo()
        {
            if ( serialInstrumentChannel.InstrumentInfo == null || forceRefresh )
            {
                serialInstrumentChannel.InstrumentInfo = null;

                // Uses the abstract raw worker rather than _GetInstrumentInfo, which would only
                // build another one of these wrappers.
                IInstrumentChannelWorker<InstrumentInfo> worker = serialInstrumentChannel.__GetInstrumentInfo();
                InstrumentInfo instrumentInfo = await worker.ExecuteAsync();

                if ( instrumentInfo != null )
                {
                    serialInstrumentChannel.InstrumentInfo = instrumentInfo;
                }
            }

            // Progress goes straight to 100 whether the value came from the cache or from a fresh
            // read.
            ReportProgress( 100 );

            return serialInstrumentChannel.InstrumentInfo;
        }

        public SerialGetInstrumentInfoWorker(
            IppConnection ippConnection,
            SerialInstrumentChannelBase serialInstrumentChannel,
            bool forceRefresh )
            : base( serialInstrumentChannel )
        {
            this.ippConnection = ippConnection;

            this.serialInstrumentChannel = serialInstrumentChannel;
            this.forceRefresh = forceRefresh;
        }
    }
}
