/*
 * Downloads a custom list from the instrument over an IPP connection and parses it into an
 * IciCustomList. DoWork hands GetCustomList to IppTools.UseIppCommunication, which calls it with
 * the connection. GetCustomList first rejects protocol versions below the minimum, then checks the
 * license and opens the download/upload menu before fetching the file's info and its bytes.
 * Failures throw communication exceptions carrying the instrument's error number, and cancellation
 * goes through HandlePossibleCancelRequest.
 */
using System.IO;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Properties;
using Ion.Sdk.Ipp;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.CustomList;
using IciInfo = Ion.Sdk.Ici.InstrumentChannel;

/// <summary>
/// Encapsulates the logic for requesting custom list data from the instrument.
/// </summary>
internal class CustomListWorker : IppInstrumentChannelWorkerBase<IciCustomList>
{
  readonly IppConnection m_connection;

  public CustomListWorker(IppConnection connection, IciInfo instrument) : base(instrument)
  {
    m_connection = connection;
  }

  protected override Task<IciCustomList> DoWork()
  {
    // Get the custom list
    return IppTools.UseIppCommunication(m_connection, GetCustomList);
  }

  private Task<IciCustomList> GetCustomList(IppConnection connection)
  {
    // Compare the protocol version to the minimum version that supports custom lists.

    var version = IppTools.GetProtocolVersion(connection, ShouldCancel);

    // A null version skips this check, so the download still goes ahead.
    if ((version != null) && version.CompareTo(VersionInfo.Parse(Resources.MIN_CUSTOM_LIST_IPP_PROTOCOL)) < 0)
      throw new Ion.Sdk.Ici.OperationNotSupported(Resources.ERROR_MISSING_CUSTOMLIST);

    IppTools.CheckLicense(connection, ShouldCancel, HandlePossibleCancelRequest);

    OpenDownloadUploadMenu(connection);

    var getResult = IppTools.GetDataFromFileFile(connection, ShouldCancel);
    if (getResult.WasError)
    {
      throw new InstrumentChannelCommunicationException(string.Format(Resources.ERROR_CUSTOMLIST_DOWNLOAD, getResult.ErrorNumber));
    }
    if (getResult.WasCanceled) HandlePossibleCancelRequest();

    var customList = new IciCustomList();

    // A zero-size file skips the download and yields an empty list.
    if (getResult.Value.Size > 0)
    {
      using (var target = new MemoryStream((int)getResult.Value.Size))
      {
        // Download progress goes straight to ReportProgress, unscaled.
        var dataResult = IppTools.DownloadFile(connection, getResult.Value, target, ShouldCancel, ReportProgress);

        if (dataResult.WasError)
        {
          throw new InstrumentChannelCommunicationException(string.Format(Resources.ERROR_CUSTOMLIST_DOWNLOAD, dataResult.ErrorNumber));
        }
        if (dataResult.WasCanceled) HandlePossibleCancelRequest();

        customList = Ion.Sdk.Ici.Channel.CustomList.ParseCustomList(target.ToArray());
      }
    }

    // All work above runs synchronously, so the result is wrapped in a completed task.
    return Task.FromResult(customList);
  }
}
