using System;
using System.Collections.Generic;
using System.Linq;

using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102
{
  /// <summary>
  /// Class for instrument channel.
  /// </summary>
  class Mi3102InstrumentChannel : StandardInstrumentChannelBase
  {
    #region Constructors

    /// <summary>
    /// Create standard instrument channel instance.
    /// </summary>
    /// <param name="ippConnection">IPP connection.</param>
    /// <param name="instrumentInfo">Instrument info.</param>
    internal Mi3102InstrumentChannel(IppConnection ippConnection, InstrumentInfo instrumentInfo)
      : base(ippConnection, instrumentInfo)
    {
    }

    #endregion

    #region Base protocol functionality

    /// <summary>
    /// Download project.
    /// </summary>
    /// <returns>Downloaded project.</returns>
    protected override IInstrumentChannelWorker<IciProject> _DownloadProject(IciProjectInfo info)
    {
      return new MI3102DownloadProjectWorker(IppConnection, info, this);
    }

    /// <summary>
    /// Upload project.
    /// </summary>
    /// <returns>true if successfully uploaded project.</returns>
    protected override IInstrumentChannelWorker<bool> _UploadProject(IciProject project)
    {
      return new ProjectImportWorker(IppConnection, project, this);
    }

    /// <summary>
    /// Upload project.
    /// </summary>
    /// <param name="workspace">Project workspace.</param>
    /// <returns>true if successfully uploaded workspace.</returns>
    protected override IInstrumentChannelWorker<bool> _UploadProject(Idi.Workspace workspace)
    {
      return new ProjectImportWorker(IppConnection, workspace, this);
    }

    /// <summary>
    /// Delete project.
    /// </summary>
    /// <returns>true if successfully deleted project.</returns>
    protected override IInstrumentChannelWorker<bool> _DeleteProject(IciProjectInfo info)
    {
      // Not supported by this instrument.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Delete autosequence group.
    /// </summary>
    /// <returns>true if successfully deleted project.</returns>
    protected override IInstrumentChannelWorker<bool> _DeleteAutotestGroup(Data.AutoSequences.IciAutoSequenceGroupInfo info)
    {
      // Not supported by this instrument.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Communication protocol.
    /// </summary>
    protected override ProtocolType _CommunicationProtocol
    {
      get
      {
        // Use MI3102
        return ProtocolType.MI3102;
      }
    }

    /// <summary>
    /// Get raw vintage data from the instrument.
    /// </summary>
    /// <returns>Two lists of values:
    /// 1) list of instrument information values.
    /// 2) list of measurement results followed by measurement names.</returns>
    internal override IInstrumentChannelWorker<Tuple<List<string>, List<string>>> DownloadToRawVintageData()
    {
      // Use worker.
      return new DownloadVintageDataWorker(IppConnection, this);
    }

    /// <summary>
    /// Upload license.
    /// </summary>
    /// <param name="licenseKey">License key to upload.</param>
    /// <returns>true if ok. False if unlockCode was rejected or was in wrong format. Or some other reason.</returns>
    internal override IInstrumentChannelWorker<bool> __UploadLicense(string licenseKey)
    {
      // Not supported by this instrument.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Get maximum PV modules.
    /// </summary>
    /// <returns></returns>
    protected override IInstrumentChannelWorker<int> _GetMaxPvModules()
    {
      // Not supported by this instrument.
      return new ResultWorker<int>(this, 0);
    }

    /// <summary>
    /// Download PV modules.
    /// </summary>
    /// <returns></returns>
    protected override IInstrumentChannelWorker<IEnumerable<Data.Modules.IciPvModule>> _DownloadPvModules()
    {
      // Not supported by this instrument.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Upload PV modules.
    /// </summary>
    /// <param name="pvModules">Custom pv modules</param>
    /// <returns></returns>
    protected override IInstrumentChannelWorker<bool> _UploadPvModules(IEnumerable<Data.Modules.IciPvModule> pvModules)
    {
      // Not supported by this instrument.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Upload custom list.
    /// </summary>
    /// <param name="customList">Custom list</param>
    /// <returns></returns>
    protected override IInstrumentChannelWorker<bool> _UploadCustomList(Data.CustomList.IciCustomList customList)
    {
      // Not supported by this instrument.
      throw new NotSupportedException();
    }

    /// <summary>
    /// Download custom list.
    /// </summary>
    /// <returns></returns>
    protected override IInstrumentChannelWorker<Data.CustomList.IciCustomList> _DownloadCustomList()
    {
      // Not supported by this instrument.
      throw new NotSupportedException();
    }

    #endregion

    #region StandardInstrumentChannelBase implementation

    /// <summary>
    /// Download logs.
    /// </summary>
    /// <param name="targetDir">Directory to put log files in.</param>
    /// <returns>Target path (null if no log was available).</returns>
    protected override IInstrumentChannelWorker<string> _DownloadLogs(string targetDir)
    {
      // Not supported by these instruments.
      return new ResultWorker<string>(this, null);
    }

    #endregion
  }
}
