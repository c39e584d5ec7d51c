/*
 * Answers an online query with true and does no I/O: DoWork wraps IsOnline in an already completed
 * task, and IsOnline reports full progress before it returns.
 */
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;

internal class OnlineCheckWorker : InstrumentChannelWorkerBase<bool>
{
    private string filePath;

    protected override Task<bool> DoWork() => Task.FromResult(IsOnline());

    public OnlineCheckWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        this.filePath = filePath;
    }

    private bool IsOnline()
    {
        bool isOnline = true; 
        ReportProgress(100);

        return isOnline;
    }
}
