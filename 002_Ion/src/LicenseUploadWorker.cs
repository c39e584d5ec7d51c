using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

using Serilog;

/// <summary>
/// A module task that handles the uploading of a license to an instrument.
/// </summary>
internal class LicenseUploadWorker : InstrumentChannelWorkerBase<bool>
{
    #region Fields

    private readonly IppConnection connection;

    private readonly string licenseFilePath;

    #endregion

    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseUploadWorker"/> type.
    /// </summary>
    /// <param name="connection">The connection.</param>
    /// <param name="licenseFilePath">The license file path.</param>
    /// <param name="mainTasksModule">The main tasks module.</param>
    public LicenseUploadWorker(IppConnection connection, string licenseFilePath, InstrumentChannel mainTasksModule)
        : base(mainTasksModule)
    {
        if (string.IsNullOrEmpty(licenseFilePath))
        {
            throw new System.ArgumentNullException(nameof(licenseFilePath));
        }

        this.licenseFilePath = licenseFilePath;
        this.connection = connection;
    }

    #endregion

    #region Overridden base methods

    /// <summary>The main thread loop.</summary>
    /// <returns>The result of the work performed. For most tasks this will simply be 'true' but some tasks (for example 'Ping') will return 'false' in case of failure.</returns>
    protected override Task<bool> DoWork()
    {
        return IppTools.UseIppCommunication(this.connection, this.DoWork);
    }

    private Task<bool> DoWork(IppConnection connection)
    {
        Task<bool> task;
        var ippCommand = IppUtility.Commands.CreateUploadLicenseCommand(licenseFilePath);

        try
        {
            var commandResult =
                Ion.Sdk.Ici.Communication.Ipp.IppTools.SendCommand(this.connection, ippCommand, ShouldCancel, null,null);
            if (commandResult.WasCanceled)
            {
                this.HandlePossibleCancelRequest();
            }
            this.ReportProgress(100);
            task = Task.FromResult(!commandResult.WasError);
        }
        catch
        {
            task = Task.FromResult(false);
        }

        return task;
    }

    #endregion
}
