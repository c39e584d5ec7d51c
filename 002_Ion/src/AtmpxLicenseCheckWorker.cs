/*
 * Answers a channel's license query by reporting full progress and returning a completed task
 * holding true; the constructor stores a file path and passes the channel to the worker base.
 */
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;

internal class AtmpxLicenseCheckWorker : InstrumentChannelWorkerBase<bool>
{
    private string filePath;
    private bool GetValidLicense()
    {
        ReportProgress(100);
        bool isValid = true;
        return isValid;
    }

    protected override Task<bool> DoWork()
    {
        return Task.FromResult(this.GetValidLicense());
    }

    public AtmpxLicenseCheckWorker(string filePath, InstrumentChannel instrumentChannel)
        : base(instrumentChannel)
    {
        this.filePath = filePath;
    }
}
