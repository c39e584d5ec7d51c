/*
 * DoWork does no I/O and completes with the value passed at construction, so the generic worker
 * flow can run on a channel without an instrument call.
 */
namespace Ion.Sdk.Ici.Communication
{
    internal sealed class VirtualInstrumentChannelWorker<TValue> : InstrumentChannelWorkerBase<TValue>
    {
        private readonly TValue value;

        internal VirtualInstrumentChannelWorker(InstrumentChannel instrumentChannel, TValue value)
            : base(instrumentChannel)
        {
            this.value = value;
        }

        protected override async System.Threading.Tasks.Task<TValue> DoWork()
        {
            return value;
        }
    }
}
