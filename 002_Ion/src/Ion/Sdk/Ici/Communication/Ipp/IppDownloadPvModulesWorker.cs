/*
 * Downloads the PV module list from an instrument. It requires IPP protocol 1.10, checks the
 * license and opens the download/upload menu. It then looks up the modules file, downloads it into
 * memory and parses it with Channel.PvModule.Read. A file size of zero or less yields an empty
 * list.
 */
using System.Collections.Generic;
using System.IO;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppDownloadPvModulesWorker : IppInstrumentChannelWorkerBase<IEnumerable<IciPvModule>>
    {
        private readonly IppConnection ippConnection;

        public IppDownloadPvModulesWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }

        protected override async System.Threading.Tasks.Task<IEnumerable<IciPvModule>> DoWork()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                // A version below 1.10 throws OperationNotSupported; a null version compares as
                // false and the code continues.
                VersionInfo protocolVersion = IppTools.GetProtocolVersion(ippConnection, ShouldCancel);
                // check if required protocol version
                if (protocolVersion?.CompareTo(VersionInfo.Parse("1.10")) < 0)
                    throw new OperationNotSupported("Required Ipp Protocol version 1.10 or greater");

                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

                OpenDownloadUploadMenu(ippConnection);

                // check if file with modules exist on the instrument
                var modulesFile = IppTools.GetPvModulesFile(ippConnection, ShouldCancel);
                if (modulesFile.WasError)
                    throw new InstrumentChannelCommunicationException($"ERROR {modulesFile.ErrorNumber}");

                if (modulesFile.WasCanceled)
                    HandlePossibleCancelRequest();

                // Item1 is the file description; Item2 is the value that IppGetMaxPvModulesWorker
                // returns.
                var file = modulesFile.Value.Item1;

                var result = new List<IciPvModule>();

                // The size is cast to int before this test and is also used as the stream's
                // initial capacity.
                if ((int)file.Size > 0)
                {
                    using (var target = new MemoryStream((int)file.Size))
                    {
                        var downloadResult = IppTools.DownloadFile(ippConnection,
                            file,
                            target,
                            ShouldCancel,
                            ReportProgress);

                        if (downloadResult.WasError)
                            throw new InstrumentChannelCommunicationException($"ERROR {downloadResult.ErrorNumber}");

                        if (downloadResult.WasCanceled)
                            HandlePossibleCancelRequest();

                        // Replaces the empty list with the parsed modules; progress comes only
                        // from the download callback.
                        result = Channel.PvModule.Read(target.ToArray());
                    }
                }

                return result;
            });
        }
    }
}
