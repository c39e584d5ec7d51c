/*
 * Uploads a list of PV modules to an instrument over an IPP connection. DoWork requires protocol
 * 1.10 or newer, checks the licence and opens the download/upload menu. It then asks for the
 * modules file and its module limit, deletes any existing copy, serializes the modules into memory
 * and uploads them to the same path. Failures become InstrumentChannelCommunicationException, and
 * cancel flags go to HandlePossibleCancelRequest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ipp;
using static Ion.Sdk.Ici.Communication.Ipp.IppTools;

using Channel = Ion.Sdk.Ici.Channel;

namespace Ion.Sdk.Ici.Communication.Ipp 
{
    internal class IppUploadPvModulesWorker : IppInstrumentChannelWorkerBase<bool> 
    {
        private readonly IppConnection ippConnection;
        private readonly List<IciPvModule> pvModules;
        
        public IppUploadPvModulesWorker(IEnumerable<IciPvModule> pvModules, IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            // A list is taken once at construction, so Count and Take below work on a fixed set of
            // modules.
            this.pvModules = pvModules.ToList();
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) => 
            {
                var ippProtocolVersion = IppTools.GetProtocolVersion(ippConnection, ShouldCancel);
                // When no version is returned, the lifted comparison is false, so the upload goes
                // on without the version check.
                if (ippProtocolVersion?.CompareTo(VersionInfo.Parse("1.10")) < 0) 
                {
                    throw new OperationNotSupported("Required Ipp Protocol version 1.10 or greater.");
                }

                CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

                OpenDownloadUploadMenu(ippConnection);

                var ippCommandResult = GetPvModulesFile(ippConnection, ShouldCancel);
                if (ippCommandResult.WasError)
                    throw new InstrumentChannelCommunicationException($"ERROR {ippCommandResult.ErrorNumber}");
                if (ippCommandResult.WasCanceled)
                    HandlePossibleCancelRequest();

                (IppFileInfo FileInfo, int MaxAllowedNumberOfPvModules) = ippCommandResult.Value;

                // remove existing file on the instrument if instrument has some, 
                if (FileInfo.Size > 0) 
                {
                    DeleteFile(ippConnection, FileInfo.FullPath, ShouldCancel);
                }

                // A limit of 50 with 80 modules uploads the first 50; a limit of 0 or below
                // uploads all 80.
                int pvModulesToTake = MaxAllowedNumberOfPvModules > 0 ? MaxAllowedNumberOfPvModules : pvModules.Count;

                using var ms = new MemoryStream();
                // serialize to stream
                Channel.PvModule.WriteAsync(pvModules.Take(pvModulesToTake), ms).GetAwaiter().GetResult();
                // WriteAsync is waited on synchronously, then the stream is rewound so the upload
                // reads from the first byte.
                ms.Position = 0;
                // now upload file generated ...
                var result = UploadFile(ippConnection, ms, FileInfo.FullPath, ShouldCancel, ReportProgress);
                if (result.WasError) 
                { 
                    throw new InstrumentChannelCommunicationException();
                }
                if (result.WasCanceled) 
                {
                    HandlePossibleCancelRequest();
                }
                
                return true;
            });
        }
    }
}
