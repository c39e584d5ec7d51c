/*
 * Reads a number from the instrument's pv_modules file over an IPP connection. The DoWork override
 * passes the stored connection to IppTools.UseIppCommunication, which runs the private overload.
 */
using System;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

internal class PvModuleLimitWorker : IppInstrumentChannelWorkerBase<int>
{
    private readonly IppConnection connection;

    public PvModuleLimitWorker(IppConnection connection, InstrumentChannel instrumentChannel) 
        : base(instrumentChannel)
    {
        this.connection = connection;
    }

    protected override Task<int> DoWork()
    {
        return IppTools.UseIppCommunication<int>(connection, DoWork);
    }

    private Task<int> DoWork(IppConnection client)
    {
        var protocolVersion = IppTools.GetProtocolVersion(client, ShouldCancel);
        if(protocolVersion != null && protocolVersion.CompareTo(VersionInfo.Parse("3.0.0.0")) < 0)
            return Task.FromResult(0);

        // The download/upload menu is opened before the file is requested.
        OpenDownloadUploadMenu(client);

        var file = IppTools.GetPvModulesFile(client, ShouldCancel);
        if (file.WasError)
            throw new InstrumentChannelCommunicationException($"Failed to get the pv_modules file. {file.ErrorNumber}", null);
        if (file.WasCanceled)
            HandlePossibleCancelRequest();

        // The result is the second element of the tuple returned for the file.
        return Task.FromResult(file.Value.Item2);
    }
}
