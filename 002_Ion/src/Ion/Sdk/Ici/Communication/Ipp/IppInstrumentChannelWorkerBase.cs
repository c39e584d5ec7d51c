/*
 * Adds IPP protocol-version lookup to the channel worker base. The first call to
 * GetStoredProtocolVersion queries instrument info and caches the parsed version. Later calls on
 * the same worker reuse that cached version. OpenDownloadUploadMenu relies on the version to
 * decide whether the instrument can enter the download/upload menu.
 */
using Ion.Sdk.Ipp;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Ipp
{
  public abstract class IppInstrumentChannelWorkerBase<T> : InstrumentChannelWorkerBase<T>
  {
    /// <summary>
    /// Null means the version has not been fetched yet.
    /// </summary>
    VersionInfo m_CachedProtocolVersion = null;

    internal IppInstrumentChannelWorkerBase(InstrumentChannel channel)
      : base(channel)
    {
    }

    private VersionInfo GetStoredProtocolVersion(IppConnection connection)
    {

      VersionInfo versionInfo;
      if (m_CachedProtocolVersion != null)
      {
        versionInfo = m_CachedProtocolVersion;
      }
      else
      {
        var infoResult = IppTools.GetInstrumentInfo(connection, ShouldCancel, progress => { });
        if (infoResult.WasCanceled) HandlePossibleCancelRequest();
        // An error throws before anything is cached, so the next call queries the instrument
        // again.
        if (infoResult.WasError) throw new InstrumentChannelCommunicationException($"ERROR {infoResult.ErrorNumber}");
        IInstrumentInfo info = infoResult.Value;
        versionInfo = m_CachedProtocolVersion = GetProtocolVersion(info);
      }

      return versionInfo;
    }

    protected static VersionInfo GetProtocolVersion(IInstrumentInfo instrumentInfo)
    {
      // Takes the value of the first property whose key equals the name of the IppProtocolVersion
      // known id.
      string instrumentProtocolVersion = instrumentInfo.GetAllProperties()
                                               .Where(property => property.Key == InstrumentInfo.KnownIds.GetName(InstrumentInfo.KnownIds.IppProtocolVersion))
                                               .Select(property => property.Value).FirstOrDefault();
      if (instrumentProtocolVersion == null)
      {
        // Instruments that report no version are treated as 7.18.1678. That value satisfies the
        // 7.18.1671 threshold used for the download/upload menu.
        instrumentProtocolVersion = "7.18.1678";
      }

      return VersionInfo.Parse(instrumentProtocolVersion);
    }

    internal void OpenDownloadUploadMenu(IppConnection connection)
    {
      VersionInfo sdkProtocolVersion = GetStoredProtocolVersion(connection);
      // The menu is entered only for versions at or above 7.18.1671. Older instruments skip the
      // call silently.
      if (sdkProtocolVersion != null &&
          sdkProtocolVersion.CompareTo(VersionInfo.Parse("7.18.1671")) >= 0)
      {
        IppTools.EnterDownloadUploadMenu(connection, ShouldCancel);
      }
    }
  }
}
