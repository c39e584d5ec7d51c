/*
 * Sends a license key to an instrument as a single IPP command and reports whether the command
 * succeeded. DoWork builds the command from the key and sends it inside
 * IppTools.UseIppCommunication. It returns false on a command error or on any exception thrown
 * while building the result.
 */
using System;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppUploadLicenseWorker : InstrumentChannelWorkerBase<bool>
    {
        private readonly IppConnection ippConnection;
        private readonly string licenseKey;


        public IppUploadLicenseWorker(IppConnection ippConnection, string licenseKey, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            // Both null and empty keys are rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(licenseKey))
                throw new ArgumentNullException(nameof(licenseKey));

            this.licenseKey = licenseKey;
            this.ippConnection = ippConnection;
        }


        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IppTools.UseIppCommunication(
                this.ippConnection,
                connection =>
                {
                    IppCommand ippCommand = IppUtility.Commands.CreateUploadLicenseCommand(this.licenseKey);
                    try
                    {
                        var result = IppTools.SendCommand(this.ippConnection, ippCommand, this.ShouldCancel, null);
                        if (result.WasCanceled)
                            this.HandlePossibleCancelRequest();
                        // Progress jumps straight to 100 after the single command, also after a
                        // cancel if HandlePossibleCancelRequest returns.
                        this.ReportProgress(100);
                        return !result.WasError;
                    }
                    catch
                    {
                        return false;
                    }
                });
        }
    }
}
