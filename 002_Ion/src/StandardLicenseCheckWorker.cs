/*
 * Performs the license check for standard instruments. The work runs inside
 * IppTools.UseIppCommunication, and the delegate sends nothing and completes with true.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;
using System.Threading.Tasks;

internal class StandardLicenseCheckWorker : Ion.Sdk.Ici.Communication.InstrumentChannelWorkerBase<bool>
{
    #region Fields

    private IppConnection ippConnection;


    #endregion

    private System.Threading.Tasks.Task<bool> IsLicensed()
    {
        // The delegate ignores its connection parameter and yields true every time it runs.
        return IppTools.UseIppCommunication(this.ippConnection, ippConnection => Task.FromResult(true));
    }

    protected override Task<bool> DoWork()
    {
        return this.IsLicensed();
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public StandardLicenseCheckWorker(IppConnection ippConnection, Ion.Sdk.Ici.InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        this.ippConnection = ippConnection;
    }
}
