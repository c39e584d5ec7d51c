/*
 * Answers a license query with true and does no I/O: DoWork wraps IsLicensed in an already
 * completed task, and IsLicensed reports full progress before it returns.
 */
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;

internal class LicenseCheckWorker : InstrumentChannelWorkerBase<bool>
{
    private string filePath;

    protected override Task<bool> DoWork() => Task.FromResult(IsLicensed());

    public LicenseCheckWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        this.filePath = filePath;
    }

    private bool IsLicensed()
    {
        bool isLicensed = true; 
        ReportProgress(100);

        return isLicensed;
    }
}
