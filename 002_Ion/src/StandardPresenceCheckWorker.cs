/*
 * Checks whether an instrument answers on the IPP connection by sending the is-present command
 * inside IppTools.UseIppCommunication. The check completes with true when the command round trip
 * finishes and with false when anything inside TestConnection throws, so callers get a yes or no
 * instead of an exception.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard;
using Ion.Sdk.Ipp;

internal class StandardPresenceCheckWorker : Ion.Sdk.Ici.Communication.InstrumentChannelWorkerBase<bool>
{
    #region Fields

    private IppConnection ippConnection;

    #endregion

    #region Connection Test

    private System.Threading.Tasks.Task<bool> Test()
    {
        return IppTools.UseIppCommunication(this.ippConnection, this.TestConnection);
    }

    private System.Threading.Tasks.Task<bool> TestConnection(IppConnection ippConnection)
    {
        try
        {
            var command = StandardUtility.Commands.CreateIsPresentCommand();

            var result =
                Ion.Sdk.Ici.Communication.Standard.StandardTools.SendCommand(ippConnection, command, ShouldCancel);

            if (result.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            // Progress goes straight to 100 because the check is a single command.
            ReportProgress(100);

            return System.Threading.Tasks.Task.FromResult(true);
        }
        catch
        {
            return System.Threading.Tasks.Task.FromResult(false);
        }
    }

    protected override System.Threading.Tasks.Task<bool> DoWork()
    {
        return this.Test();
    }

    #endregion


    #region Constructor

    public StandardPresenceCheckWorker(IppConnection ippConnection, Ion.Sdk.Ici.InstrumentChannel instrumentChannel)
        : base(instrumentChannel)
    {
        this.ippConnection = ippConnection;
    }

    #endregion
}
