using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Ion.Sdk.Ici;
using Ion.Sdk.Ipp;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ici.Communication.Ipp;
using IciInfo = Ion.Sdk.Ici.InstrumentChannel;

internal class AutoSequenceGroupExportWorker : IppInstrumentChannelWorkerBase<IciAutoSequenceGroup>
{
  private IppConnection m_connection;
  private IciAutoSequenceGroupInfo m_info;
  #region Private Methods

  /// <summary>
  /// Executed when the IPP device issues a progress message while exporting
  /// the autotest group on the instrument.
  /// Reports progress from 0 to 50 percent.
  /// </summary>
  /// <remarks>
  /// This is factored so that the DoWork method can use a lambda.
  /// </remarks>
  private void HaveProgressDownloading(int progress)
  {
    ReportProgress(progress / 2);
  }

  /// <summary>
  /// Executed when the IPP device issues a progress message while downloading
  /// the exported autotest group files.
  /// Reports progress from 50 to 100 percent.
  /// </summary>
  private long m_totalBytesToSend;
  private long m_bytesSent;
  long m_currentFileSize;
  private void HaveProgressUploading(int progress)
  {
    ReportProgress((50 + (Int32)((100 * (m_bytesSent + m_currentFileSize * progress / 100) / Math.Max(m_totalBytesToSend, 1L))) / 2));
  }

  #endregion

  #region Public constructors 

  /// <summary>
  /// Instantiate an AutoSequenceGroupExportWorker object.
  /// </summary>
  public AutoSequenceGroupExportWorker(IppConnection connection, IciAutoSequenceGroupInfo info, IciInfo instrument)
    : base(instrument)
  {
    m_connection = connection;
    m_info = info;
  } 
  #endregion
  #region Private Worker Methods

  /// <summary>
  /// Return an IciAutoSequenceGroup object representing the autotest group 
  /// named by the group info, read from the IPP instrument.
  /// </summary>
  private async Task<IciAutoSequenceGroup> GetActiveAutoSequenceGroup(
    IppConnection connection)
  {
    string exportedAutotestGroupPath;

    IppTools.CheckLicense(connection, ShouldCancel, HandlePossibleCancelRequest);

    OpenDownloadUploadMenu(connection);

    // Delete the directory used for storing the exported autotest group.

    var exportProject = IppTools.DeleteDirectoryAll(
      connection,
      IppUtility.Paths.EXPORT_PROJECT_PATH,
      ShouldCancel);

    if (exportProject.WasCanceled) HandlePossibleCancelRequest();

    // Generate the autotest group XML files from the autotest group in the IPP device's memory.

    exportedAutotestGroupPath = IppUtility.Paths.Combine(
      IppUtility.Paths.EXPORT_PROJECT_PATH,
      m_info.Name);

    var exportAutotestGroup = IppTools.ConvertAutotestGroupToXml(
      connection,
      m_info.Name,
      exportedAutotestGroupPath,
      ShouldCancel,
      HaveProgressDownloading);

    if (exportAutotestGroup.WasError)
    {
      throw new InstrumentChannelCommunicationException();
    }

    if (exportAutotestGroup.WasCanceled) HandlePossibleCancelRequest();

    var autotestResultPath = exportAutotestGroup.Value;

    // Update progress bar - halfway
    ReportProgress(50);

    // Get information about the files in the exported project
    var getFileList = IppTools.GetFileList(
      connection,
      autotestResultPath,
      true, // get everything recursively 
      ShouldCancel);

    if (getFileList.WasError)
    {
      throw new InstrumentChannelCommunicationException();
    }

    if (getFileList.WasCanceled) HandlePossibleCancelRequest();

    m_totalBytesToSend = getFileList.Value.Where(f => f.FileType == IppFileType.File).Sum(f => f.Size);
    m_bytesSent = 0;

    // Download the exported autotest group to the PC as project resources
    var resources = new List<IciProjectResource>();
    // Get each file from IPP device
    foreach (var file in getFileList.Value)
    {
      // Compute relative path from the file path by removing the export folder
      //   and any leading '\'.
      var relativeFilePath = file.Path.Replace(exportedAutotestGroupPath, "").TrimStart(new char[] { '\\' });
      if (file.FileType == IppFileType.File)
      {
        m_currentFileSize = file.Size;

        using (var dataCapture = new System.IO.MemoryStream((Int32)m_currentFileSize))
        {
          // Fetch the file
          var dataCaptureResult = IppTools.DownloadFile(
            connection,
            file,
            dataCapture,
            ShouldCancel,
            HaveProgressUploading
          );

          if (dataCaptureResult.WasError)
            throw new InstrumentChannelCommunicationException();

          if (dataCaptureResult.WasCanceled) HandlePossibleCancelRequest();

          resources.Add(new IciProjectResource.Buffer(file.Name, relativeFilePath, dataCapture.ToArray()));
          m_bytesSent += m_currentFileSize;
        }
      }
    }

    // Recompile the resources into an IciAutoSequenceGroup and return that.
    IciAutoSequenceGroup group = await AtmpxTranslator.CompileAsync(resources);
    group.Name = m_info.Name;
    ReportProgress(100);
    return group;
  }
  #endregion
  /// <summary>
  /// Execute the Worker Task.
  /// </summary>
  protected override Task<IciAutoSequenceGroup> DoWork()
  {
    return IppTools.UseIppCommunication(this.m_connection, this.GetActiveAutoSequenceGroup);
  }
}
