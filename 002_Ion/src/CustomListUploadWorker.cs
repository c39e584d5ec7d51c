using System;
using System.IO;
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

using Serilog;

/// <summary>
/// Worker task that will upload a custom list to the instrument to the selected file name.
/// </summary>
internal class CustomListUploadWorker : IppInstrumentChannelWorkerBase<bool>
{
    #region Fields

    private readonly IciCustomList customList;

    private readonly IppConnection connection;

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Creates an instance of the <see cref="CustomListUploadWorker"/> type.
    /// </summary>
    /// <param name="customList">The custom list to upload.</param>
    /// <param name="connection">The IPP connection to use.</param>
    /// <param name="channel">The parent channel to this worker.</param>
    public CustomListUploadWorker(IciCustomList customList, IppConnection connection, InstrumentChannel channel)
        : base(channel)
    {
        this.customList = customList;
        this.connection = connection;
    }

    /// <summary>
    /// Creates an instance of the <see cref="CustomListUploadWorker"/> type.
    /// </summary>
    /// <param name="customList">The custom list to upload.</param>
    /// <param name="connection">The IPP connection to use.</param>
    /// <param name="channel">The parent channel to this worker.</param>
    public CustomListUploadWorker(CustomList customList, IppConnection connection, InstrumentChannel channel)
        : base(channel)
    {
        this.customList = customList.ToObject<IciCustomList>();
        this.connection = connection;
    }
    #endregion

    #region Overriden base methods

    /// <summary>The main thread loop.</summary>
    /// <returns>The result of the work performed. For most tasks this will simply be 'true' but some tasks (for example 'Ping') will return 'false' in case of failure.</returns>
    protected override Task<bool> DoWork()
    {
        return IppTools.UseIppCommunication(this.connection, this.DoWork);
    }
    #endregion

    #region Private methods

    /// <summary>The main thread doer method.</summary>
    /// <param name="connection">The open IPP connection to use.</param>
    private async Task<bool> DoWork(IppConnection connection)
    {
        // IPP version check
        var protocolVersion = IppTools.GetProtocolVersion(connection, this.ShouldCancel);
        if (protocolVersion != null && protocolVersion.CompareTo(VersionInfo.Parse("1.5.0.0")) < 0)
        {
            throw new OperationNotSupported("Operation not supported by installed IPP version.");
        }

        // License check
        IppTools.CheckLicense(connection, this.ShouldCancel, this.HandlePossibleCancelRequest);

        this.OpenDownloadUploadMenu(connection);

        // Check if the file already exists, in that case delete it
        var getDataFromFileResult = IppTools.GetDataFromFileFile(connection, this.ShouldCancel);

        if (getDataFromFileResult.WasError)
        {
            throw new InstrumentChannelCommunicationException(
                $"Unable to get file information using 'getDataFromFile' command. Response: {getDataFromFileResult.ErrorNumber}");
        }

        // Handle IPP external cancel request
        if (getDataFromFileResult.WasCanceled)
        {
            this.HandlePossibleCancelRequest();
        }

        if (getDataFromFileResult.Value.Size > 0)
        {
            // File already exists. Delete it.
            IppTools.DeleteFile(connection, getDataFromFileResult.Value.FullPath, this.ShouldCancel);
        }

        var stream = new MemoryStream();

        try
        {
            await Ion.Sdk.Ici.Channel.CustomList.WriteToStreamAsync(this.customList, stream);

            stream.Position = 0;

            // Upload file
            var ippCommandResult = IppTools.UploadFile(connection,
                                                       stream,
                                                       getDataFromFileResult.Value.FullPath,
                                                       this.ShouldCancel,
                                                       this.ReportProgress);

            if (ippCommandResult.WasError)
            {
                throw new InstrumentChannelCommunicationException();
            }

            // Handle IPP external cancel request
            if (ippCommandResult.WasCanceled)
            {
                this.HandlePossibleCancelRequest();
            }
        }
        finally
        {
            stream?.Dispose();
        }

        return true;
    }
    #endregion
}
