using System.Collections.Generic;
using System.Linq;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ipp;

/// <summary>
/// Channel worker that writes the given PV modules to the instrument's modules file over an IPP
/// connection, yielding true when the sequence completes.
/// </summary>
internal class PvModuleUploadWorker : IppInstrumentChannelWorkerBase<bool>
{
    private readonly IppConnection _ippConnection_;
    private readonly List<IciPvModule> _modules_;

    public PvModuleUploadWorker(IEnumerable<IciPvModule> modules, IppConnection ippConnection, InstrumentChannel channel)
        : base(channel)
    {
        _ippConnection_ = ippConnection;
        // The modules are copied into a list once, so the Count and Take calls in DoWork read the
        // same fixed set.
        _modules_ = modules.ToList();
    }

    /// <summary>
    /// Steps run in order: protocol check, license check, opening the menu, locating the modules
    /// file, removing its old content, then uploading to the same path.
    /// </summary>
    protected override System.Threading.Tasks.Task<bool> DoWork() =>
        IppTools.UseIppCommunication(_ippConnection_, async ippConnection =>
        {
            var instrumentProtocolVersion = IppTools.GetProtocolVersion(ippConnection, ShouldCancel);

            // A null version skips this check, so only an instrument that reports a version below
            // 2.1.0 is rejected; for example, 2.0.5 throws.
            if (instrumentProtocolVersion != null && instrumentProtocolVersion.CompareTo(VersionInfo.Parse("2.1.0")) < 0)
            {
                throw new OperationNotSupported("Instrument sinking requires a minimum protocol version of 2.1.0");
            }

            IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);

            OpenDownloadUploadMenu(ippConnection);

            var modulesFileResult = IppTools.GetPvModulesFile(ippConnection, ShouldCancel);

            if (modulesFileResult.WasError)
            {
                throw new InstrumentChannelCommunicationException($"[{modulesFileResult.ErrorNumber}]");
            }

            if (modulesFileResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            var modulesFile = modulesFileResult.Value;

            // Only a file with content is deleted, so a size of 0 goes straight to the upload.
            if (modulesFile.Item1.Size > 0)
            {
                // Delete the existing modules file
                IppTools.DeleteFile(ippConnection, modulesFile.Item1.FullPath, ShouldCancel);
            }

            // A positive Item2 caps how many modules are written. With a cap of 50 and 80
            // supplied, the first 50 are written. A value of 0 or less writes all of them.
            var pvModulesToWrite = modulesFile.Item2 > 0 ? modulesFile.Item2 : _modules_.Count;

            using (var memoryStream = new System.IO.MemoryStream())
            {
                await Ion.Sdk.Ici.Channel.PvModule.WriteAsync(_modules_.Take(pvModulesToWrite), memoryStream);

                // The stream is rewound so the upload reads the serialized modules from the start
                // instead of from the end.
                memoryStream.Position = 0;

                var writeModulesJobResult = IppTools.UploadFile(ippConnection, memoryStream, modulesFile.Item1.FullPath, ShouldCancel, ReportProgress);

                if (writeModulesJobResult.WasError)
                {
                    throw new InstrumentChannelCommunicationException();
                }

                // Check to see if we're cancelled
                if (writeModulesJobResult.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }
            }

            return true;
        });
}
