/*
 * Selects an autotest group by name on the instrument and returns true only when the selection
 * reports no error. The command needs IPP protocol 1.4 or later. Older instruments, and a null
 * version, skip the command and return false.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppSelectAutotestGroupWorker : InstrumentChannelWorkerBase<bool>
    {
        private readonly IppConnection ippConnection;
        /// <summary>
        /// The group name is set once in the constructor and passed to the instrument unchanged.
        /// </summary>
        private readonly string autotestGroupName;

        private bool SelectAutotestGroup(string autotestGroupName)
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

                // check if required protocol version (1.4) for the command  is supported by the instrument connected
                var protocolVersion = IppTools.GetProtocolVersion(ippConnection, ShouldCancel);
                if (protocolVersion?.CompareTo(VersionInfo.Parse("1.4")) >= 0)
                {
                    // No progress is reported on this path. If HandlePossibleCancelRequest
                    // returns, the result is still just the inverse of the error flag.
                    var result = IppTools.SelectAutotestGroup(ippConnection, autotestGroupName, ShouldCancel);

                    if (result.WasCanceled)
                        HandlePossibleCancelRequest();
                    
                    return !result.WasError;
                }
                ReportProgress(100);
                return false; // consider 'workspace' or 'autotest' not supported if instrument does not support corresponding IPP version

            });
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork() => SelectAutotestGroup(autotestGroupName);

        public IppSelectAutotestGroupWorker(IppConnection ippConnection, string autotestGroupName, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.autotestGroupName = autotestGroupName;
        }
    }
}
