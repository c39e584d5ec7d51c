/*
 * Uploads a license key through a serial instrument channel, then reads the instrument info again
 * and stores it on the channel, reporting progress 50 after the upload and 100 at the end. The
 * upload's result is the worker's result.
 */
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication
{
    internal class SerialUploadLicenseWorker : InstrumentChannelWorkerBase<bool>
    {
        private readonly IppConnection ippConnection;

        private readonly string licenseKey;

        private readonly SerialInstrumentChannelBase serialInstrumentChannel;


        /// <summary>
        /// Both steps block on their async execution, and the info is read again even when the
        /// upload returned false.
        /// </summary>
        private bool UploadLicense()
        {
            var upload = serialInstrumentChannel.__UploadLicense(licenseKey);
            var uploadResult = upload.ExecuteAsync().GetAwaiter().GetResult();
            ReportProgress(50);
            var getInstInfo = serialInstrumentChannel.__GetInstrumentInfo();
            var instInfo = getInstInfo.ExecuteAsync().GetAwaiter().GetResult();
            serialInstrumentChannel.InstrumentInfo = instInfo;
            ReportProgress(100);
            return uploadResult;
        }

        /// <summary>
        /// Contains no await, so the whole upload finishes before the task is returned.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return UploadLicense();
        }

        public SerialUploadLicenseWorker(IppConnection ippConnection, string licenseKey, SerialInstrumentChannelBase serialInstrumentChannel)
            : base(serialInstrumentChannel)
        {
            this.licenseKey = licenseKey;
            this.ippConnection = ippConnection;
            this.serialInstrumentChannel = serialInstrumentChannel;
        }
    }
}
