/*
 * Returns the value given at construction as an already completed task, while each run still
 * passes the base class's in-progress check and channel lock.
 */
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;

internal sealed class ResultWorker<T> : InstrumentChannelWorkerBase<T>
{
    readonly T value;

    internal ResultWorker(InstrumentChannel instrumentChannel, T value)
        : base(instrumentChannel)
    {
        this.value = value;
    }

    protected override Task<T> DoWork()
    {
        return Task.FromResult(value);
    }
}
