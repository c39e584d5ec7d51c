/*
 * Reports how many PV modules the instrument allows, read from the second item of the modules-file
 * lookup after opening the download/upload menu. Instruments below IPP protocol 1.10 get 0 without
 * any further command. No license check is made here.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppGetMaxPvModulesWorker : IppInstrumentChannelWorkerBase<int>
    {
        private readonly IppConnection ippConnection;

        public IppGetMaxPvModulesWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }

        protected override async System.Threading.Tasks.Task<int> DoWork()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                VersionInfo protocolVersion = IppTools.GetProtocolVersion(ippConnection, ShouldCancel);

                // check if required protocol version
                if (protocolVersion?.CompareTo(VersionInfo.Parse("1.10")) < 0)
                    return 0; // return 0 for instruents that do not support PvModule

                OpenDownloadUploadMenu(ippConnection);

                // check if file with modules exist on the instrument
                var modulesFile = IppTools.GetPvModulesFile(ippConnection, ShouldCancel);
                if (modulesFile.WasError)
                    throw new InstrumentChannelCommunicationException($"ERROR {modulesFile.ErrorNumber}");

                if (modulesFile.WasCanceled)
                    HandlePossibleCancelRequest();
                    
                // Item2 of the lookup is returned as it is; Item1, the file description, is not
                // used.
                return modulesFile.Value.Item2;
            });
        }
    }
}
