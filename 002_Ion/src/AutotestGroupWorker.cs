/*
 * Checks the license over an IPP connection, reads the instrument's protocol version and, if the
 * instrument is new enough, selects the named autotest group. DoWork hands DoCheckIsSided to
 * IppTools.UseIppCommunication, and the worker's bool result is true only when the group selection
 * reports no error.
 */
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

class AutotestGroupWorker : InstrumentChannelWorkerBase<bool>
{
  readonly IppConnection m_Connection;
  readonly string m_GroupName;

  public AutotestGroupWorker(IppConnection connection, string groupName, InstrumentChannel channel)
    : base(channel)
  {
    m_Connection = connection;
    m_GroupName = groupName;
  }

  protected override System.Threading.Tasks.Task<bool> DoWork()
  {
    return IppTools.UseIppCommunication(m_Connection, this.DoCheckIsSided);
  }

  private System.Threading.Tasks.Task<bool> DoCheckIsSided(IppConnection connection)
  {
    IppTools.CheckLicense(connection, ShouldCancel, HandlePossibleCancelRequest);
    VersionInfo instrumentProtocolVersion = IppTools.GetProtocolVersion(connection, ShouldCancel);
    // A null version, or any version below 7.18.1678 (for example 7.18.1677), skips group
    // selection and ends with false.
    if (instrumentProtocolVersion != null &&
        instrumentProtocolVersion.CompareTo(VersionInfo.Parse("7.18.1678")) >= 0)
    {
      var result = IppTools.SelectAutotestGroup(connection, m_GroupName, ShouldCancel, null);
      if (result.WasCanceled)
      {
        HandlePossibleCancelRequest();
      }

      // This is reached even after a cancel request has been handled, so an error from the
      // cancelled selection still yields false.
      if (result.WasError)
      {
        return System.Threading.Tasks.Task.FromResult<bool>(false);
      }
      else
      {
        return System.Threading.Tasks.Task.FromResult<bool>(true);
      }
    }

    // Progress is reported as complete only on this unsupported-version path. The group-selection
    // branch returns before this line.
    ReportProgress(100);

    return System.Threading.Tasks.Task.FromResult(false);
  }
}
