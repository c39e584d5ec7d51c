/*
 * Uploads a license key through a serial channel, then re-reads the instrument info so the
 * channel's cache reflects the new license. The upload's boolean is the result, and progress
 * reports 50 after the upload and 100 after the refresh.
 */
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ipp;

internal class LicenseUploadAndRefreshWorker : InstrumentChannelWorkerBase<bool>
{
    private readonly IppConnection ippConnection;

    private readonly string licenseKey;
    private readonly SerialInstrumentChannelBase serialInstrumentChannel;

    protected async override Task<bool> DoWork()
    {
        bool success = false;

        IInstrumentChannelWorker<bool> workerUploadLicense = serialInstrumentChannel.__UploadLicense( licenseKey );
        success = await workerUploadLicense.ExecuteAsync();

        ReportProgress( 50 );

        InstrumentInfo instrumentInfo = null;

        // The info read runs even when the upload returned false. Its result replaces the cache
        // even when it is null, unlike SerialGetInstrumentInfoWorker, which keeps only non-null
        // results.
        IInstrumentChannelWorker<InstrumentInfo> workerGetInstrumentInfo = serialInstrumentChannel.__GetInstrumentInfo();
        instrumentInfo = await workerGetInstrumentInfo.ExecuteAsync();

        serialInstrumentChannel.InstrumentInfo = instrumentInfo;

        ReportProgress( 100 );

        return success;
    }

    public LicenseUploadAndRefreshWorker(
        IppConnection communicationServer,
        string licenseKey,
        SerialInstrumentChannelBase serialInstrumentChannel )
        : base( serialInstrumentChannel )
    {
        this.licenseKey = licenseKey;
        ippConnection = communicationServer;

        this.serialInstrumentChannel = serialInstrumentChannel;
    }
}
