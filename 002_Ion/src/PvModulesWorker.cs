/*
 * Downloads the pulse-voltage module list from an instrument and parses it. DoWork runs
 * ReadPulseVoltageModules through IppTools.UseIppCommunication. That method rejects protocol
 * versions below 1.10.0, checks the license, opens the download/upload menu and asks for the
 * modules file's info. It then downloads the file into memory and hands the bytes to
 * PvModule.Read. Error replies become InstrumentChannelCommunicationException carrying the error
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ipp;

internal class PvModulesWorker : IppInstrumentChannelWorkerBase<IEnumerable<IciPvModule>>
{
    readonly IppConnection ippConnection;

    public PvModulesWorker(IppConnection ippConnection,
                           InstrumentChannel instrumentChannel)
        : base(instrumentChannel)
    {
        this.ippConnection = ippConnection;
    }

    /// <summary>
    /// The inner method returns Task&lt;List&lt;IciPvModule&gt;&gt;. Awaiting it lets the list be
    /// returned as IEnumerable&lt;IciPvModule&gt;, because Task&lt;T&gt; is not covariant.
    /// </summary>
    protected override async Task<IEnumerable<IciPvModule>> DoWork() =>
        await IppTools.UseIppCommunication(this.ippConnection,
                                           this.ReadPulseVoltageModules);

    private Task<List<IciPvModule>> ReadPulseVoltageModules(IppConnection pippConnection)
    {
        var protocolVersion = IppTools.GetProtocolVersion(pippConnection, this.ShouldCancel);
        // A null protocol version counts as supported, so the read goes ahead. Only a known
        // version that compares below 1.10.0 is rejected.
        var notSupported = protocolVersion != null
                           ? protocolVersion.CompareTo(VersionInfo.Parse("1.10.0")) < 0
                           : false;
        if (notSupported)
            throw new OperationNotSupported("Reading a pulse voltage module is not supported for this protocol version.");

        IppTools.CheckLicense(pippConnection, this.ShouldCancel, () => this.HandlePossibleCancelRequest());

        this.OpenDownloadUploadMenu(pippConnection);

        var result = IppTools.GetPvModulesFile(pippConnection, this.ShouldCancel);
        if (result.WasError)
            throw new InstrumentChannelCommunicationException(String.Format(UtilityResx.OperationFailedWithErrorNumber, result.ErrorNumber));
        if (result.WasCanceled)
            this.HandlePossibleCancelRequest();

        // Item1 of the returned tuple is the IppFileInfo of the modules file. Its size sets the
        // buffer capacity and decides whether anything is downloaded.
        var pvModuleFile = result.Value.Item1;

        var pvModulesInfo = new List<IciPvModule>();
        // A size of zero skips the download, and the empty list created above is returned.
        if ((int)pvModuleFile.Size > 0)
        {
            // The expected size is only the stream's starting capacity. ToArray then copies just
            // the bytes the download wrote.
            using (var stream = new MemoryStream((int)pvModuleFile.Size))
            {
                var moduleDownloadResult = IppTools.DownloadFile(pippConnection, pvModuleFile, stream, this.ShouldCancel, this.ReportProgress);
                if (moduleDownloadResult.WasError)
                    throw new InstrumentChannelCommunicationException(String.Format(UtilityResx.OperationFailedWithErrorNumber, moduleDownloadResult.ErrorNumber));
                if (moduleDownloadResult.WasCanceled)
                    this.HandlePossibleCancelRequest();

                pvModulesInfo = Ion.Sdk.Ici.Channel.PvModule.Read(stream.ToArray());
            }
        }

        return Task.FromResult(pvModulesInfo);
    }
}
