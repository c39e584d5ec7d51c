using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

internal class ProjectCleanupWorker : InstrumentChannelWorkerBase<bool>
{
    #region Private Fields

    private IppConnection ippConnection;
    private IciProjectInfo projectInfo;
    #endregion // Private Fields

    #region Private Methods

    private Task<bool> CreateProjectAsync(IciProjectInfo info)
    {
        return IppTools.UseIppCommunication(this.ippConnection, (ipp) =>
        {
            IppCommandResult<bool> Result;

            // Same order as the sequence-group worker: licence first, then deleting the project's
            // stored folder.
            IppTools.CheckLicense(ipp, () => { return this.ShouldCancel(); }, () => { this.HandlePossibleCancelRequest(); });

            // No custom handler is passed, so the reply is read using only the default handling of
            // the delete command.
            Result = IppTools.DeleteDirectory(ipp, info.FullPath, () => this.ShouldCancel(), null);

            if (Result.WasCanceled)
            {
                this.HandlePossibleCancelRequest();
            }

            // Reported regardless of the result, so any listener sees completion for both success
            // and failure.
            this.ReportProgress(100);

            // Only an error yields false; cancellation alone is left to
            // HandlePossibleCancelRequest above.
            if (Result.WasError)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        });
    }

    #endregion // Private Methods

    #region InstrumentChannelWorkerBase Overridden Methods

    /// <summary>
    /// Performs the work of the worker and returns a value indicating if it succeeded or not.
    /// </summary>
    /// <returns>True if it succeeded or false otherwise.</returns>
    protected override Task<bool> DoWork()
    {
        // The project info must be set by the constructor; its FullPath names the folder to
        // delete.
        return this.CreateProjectAsync(this.projectInfo);
    }

    #endregion // InstrumentChannelWorkerBase Overridden Methods

    #region Constructor

    /// <summary>
    /// Initliaze a new instance of the ProjectCleanupWorker.
    /// </summary>
    /// <param name="ippConnection">The IPP connection to use to communicate to the instrument if any.</param>
    /// <param name="projectInfo">Holds info about dir to delete.</param>
    /// <param name="channel">The instrument channel</param>
    public ProjectCleanupWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel channel)
        : base(channel)
    {
        this.ippConnection = ippConnection;
        this.projectInfo = projectInfo;
    }

    #endregion // Constructor

}
