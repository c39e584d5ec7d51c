/*
 * Probes whether an instrument answers on the IPP connection by sending an is-present command.
 * DoWork runs DoIsPresentCommand through IppTools.UseIppCommunication.
 */
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

class PresenceCheckWorker : InstrumentChannelWorkerBase<bool>
{
  IppConnection m_Connection;

  public PresenceCheckWorker(IppConnection connection, InstrumentChannel channel)
    : base(channel)
  {
    m_Connection = connection;
  }

  protected override System.Threading.Tasks.Task<bool> DoWork()
  {
    return IppTools.UseIppCommunication(m_Connection, DoIsPresentCommand);
  }

  private System.Threading.Tasks.Task<bool> DoIsPresentCommand(IppConnection connection)
  {
    var ippCommand = IppUtility.Commands.CreateIsPresentCommand();
    System.Threading.Tasks.Task<bool> response;

    // Presence is judged only by whether sending throws. A completed send yields true whatever its
    // result holds.
    try
    {
      var ippCommandResult = IppTools.SendCommand(connection, ippCommand, ShouldCancel, null, null);
      bool wasCanceled = ippCommandResult.WasCanceled;
      if (wasCanceled)
      {
        HandlePossibleCancelRequest();
      }

      ReportProgress(100);
      response = System.Threading.Tasks.Task.FromResult(true);
    }
    catch
    {
      // Any exception, including one raised by HandlePossibleCancelRequest inside the try, is
      // turned into false rather than propagated.
      response = System.Threading.Tasks.Task.FromResult(false);
    }

    return response;
  }
}
