using System;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ipp;

internal class AutoSequenceGroupWorker : InstrumentChannelWorkerBase<bool>
{
    #region Private Fields

    private IppConnection ippConnection;
    private IciAutoSequenceGroupInfo autoSequenceGroupInfo;
    #endregion // Private Fields

    #region Private Methods

    private async Task<bool> CreateAutoSequenceGroupAsync(IciAutoSequenceGroupInfo info)
    {
        // The licence check runs before the delete, so the folder is touched only after it; both
        // steps share one IPP session.
        return await IppTools.UseIppCommunication(
            this.ippConnection,
            (ipp) =>
            {
                IppCommandResult<bool> Result;

                // The first delegate polls for cancellation during the check; the second lets the
                // worker react to a cancel request at that point.
                IppTools.CheckLicense(ipp, () => { return this.ShouldCancel(); }, () => { this.HandlePossibleCancelRequest(); });

                Result = IppTools.DeleteDirectory(ipp, info.FullPath, () => this.ShouldCancel(), null);

                // A cancelled delete hands control to the worker's cancel handling before progress
                // is reported.
                if (Result.WasCanceled)
                {
                    this.HandlePossibleCancelRequest();
                }

                // Progress reaches 100 even when the delete failed, so completion is reported
                // whatever the outcome.
                this.ReportProgress(100);

                // The result only reflects the error flag; a cancelled delete without an error
                // still returns true unless the cancel handling ends the work first.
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
        // The stored group info supplies the folder path, so it must not be null when the worker
        // runs.
        return this.CreateAutoSequenceGroupAsync(this.autoSequenceGroupInfo);
    }

    #endregion // InstrumentChannelWorkerBase Overridden Methods

    #region Constructor

    /// <summary>
    /// Initliaze a new instance of the AutoSequenceGroupWorker.
    /// </summary>
    /// <param name="ippConnection">The IPP connection to use to communicate to the instrument if any.</param>
    /// <param name="autoSequenceGroupInfo">Holds info about dir to delete.</param>
    /// <param name="channel">The instrument channel</param>
    public AutoSequenceGroupWorker(IppConnection ippConnection, IciAutoSequenceGroupInfo autoSequenceGroupInfo, InstrumentChannel channel)
        : base(channel)
    {
        this.ippConnection = ippConnection;
        this.autoSequenceGroupInfo = autoSequenceGroupInfo;
    }

    #endregion // Constructor
}
