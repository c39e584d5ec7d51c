/*
 * Asks the instrument over IPP whether it is licensed and returns that answer as the worker's
 * result. DoWork runs DoCheckIsBusy through IppTools.UseIppCommunication.
 */
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

class IppLicenseCheckWorker : InstrumentChannelWorkerBase<bool>
{
  IppConnection m_Connection;

  public IppLicenseCheckWorker(IppConnection connection, InstrumentChannel channel)
    : base(channel)
  {
    m_Connection = connection;
  }

  protected override System.Threading.Tasks.Task<bool> DoWork()
  {
    return IppTools.UseIppCommunication(m_Connection, DoCheckIsBusy);
  }

  private System.Threading.Tasks.Task<bool> DoCheckIsBusy(IppConnection connection)
  {
    var result = IppTools.IsLicensed(connection, ShouldCancel, null);
    bool wasCanceled = result.WasCanceled;
    if (wasCanceled)
    {
      HandlePossibleCancelRequest();
    }

    ReportProgress(100);
    // The result's Value is returned even when the request was cancelled.
    return System.Threading.Tasks.Task.FromResult(result.Value);
  }
}
