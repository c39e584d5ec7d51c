/*
 * Downloads the stored measurement data from an instrument over an IPP connection and compiles it
 * into an IciProject. DoWork hands DoDefaultWork to IppTools.UseIppCommunication. DoDefaultWork
 * first reads the instrument info to pick a text encoding. It then reads the stored result and
 * name counts, and then each result and each name by index, reporting progress over both reads.
 * The results, names and info lines become three UTF-8 text buffers that
 * Mi3102MainProjectTranslator compiles into the project.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

using Ion.Sdk.Ici.Communication.Ipp;
using System.Threading.Tasks;


/// <summary>
/// Worker for downloading a project.
/// </summary>
internal class DownloadProjectWorker : InstrumentChannelWorkerBase<IciProject>
{
  #region Members

  /// <summary>
  /// Instrument connection.
  /// </summary>
  readonly IppConnection _ippConnection;

  /// <summary>
  /// Project info.
  /// </summary>
  readonly IciProjectInfo _projectInfo;

  #endregion

  #region Constructors

  /// <summary>
  /// Create worker instance.
  /// </summary>
  /// <param name="ippConnection">IPP communication connection.</param>
  /// <param name="channel"></param>
  /// <param name="projectInfo">Information about the project to download.</param>
  public DownloadProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel channel)
    : base(channel)
  {
    _ippConnection = ippConnection;
    _projectInfo = projectInfo;
  }

  #endregion

  #region IInstrumentChannelWorker<string[]>

  /// <summary>
  /// Do the work.
  /// </summary>
  /// <returns>Project content.</returns>
  protected override Task<IciProject> DoWork()
  {
    // DoDefaultWork runs as the callback that receives the connection from UseIppCommunication.
    return IppTools.UseIppCommunication(_ippConnection, (ipp) => DoDefaultWork(ipp));
  }

  #endregion

  /// <summary>
  /// Execute work
  /// </summary>
  /// <param name="connection"></param>
  private Task<IciProject> DoDefaultWork(IppConnection connection)
  {
    // Read instrument info
    var instrumentInfoResult = StandardInstrumentCommands.GetInfo(connection, ShouldCancel);

    // Cancellation is checked right after each instrument call and before its Value is used, and
    // the same check follows every read below.
    if (instrumentInfoResult.WasCanceled)
    {
      HandlePossibleCancelRequest();
    }

    // Read instrument type
    var instrument = InstrumentFactory.ParseFromMwhValues(instrumentInfoResult.Value);
    // The encoding comes from the language of the parsed instrument and is used to decode every
    // result and name read below.
    var encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

    // Read number of stored results and names
    var readNumberOfMainProjectValuesResult = StandardInstrumentCommands.GetStoredResultCount(connection, ShouldCancel);
    if (readNumberOfMainProjectValuesResult.WasCanceled)
    {
      HandlePossibleCancelRequest();
    }

    var readNumberOfAutomaticMeasurementsResult = StandardInstrumentCommands.GetStoredNameCount(connection, ShouldCancel);
    if (readNumberOfAutomaticMeasurementsResult.WasCanceled)
    {
      HandlePossibleCancelRequest();
    }

    int numberOfValues = readNumberOfMainProjectValuesResult.Value;
    int numberOfAutoSequences = readNumberOfAutomaticMeasurementsResult.Value;
    // Progress is shared across both loops. With 3 results and 2 names the total is 5, so result 2
    // reports 40 and name 1 reports (100*4)/5 = 80. When both counts are zero, neither loop runs
    // and no division happens.
    int totalNumberOfValues = numberOfValues + numberOfAutoSequences;
    List<string> values = new List<string>(numberOfValues);
    // Instrument indices are 1-based, so the loop runs from 1 to the count inclusive.
    for (int currentValueIndex = 1; currentValueIndex <= numberOfValues; ++currentValueIndex)
    {
      var readMainProjectValueResult = StandardInstrumentCommands.ReadMeasurementResults(connection, currentValueIndex, encoding, ShouldCancel);
      if (readMainProjectValueResult.WasCanceled)
      {
        HandlePossibleCancelRequest();
      }
      // One result index can yield several lines, so the list can grow past its initial capacity.
      values.AddRange(readMainProjectValueResult.Value);
      ReportProgress((100 * currentValueIndex) / totalNumberOfValues);
    }

    List<string> autoSeqValues = new List<string>(numberOfAutoSequences);
    for (int currentValueIndex = 1; currentValueIndex <= numberOfAutoSequences; ++currentValueIndex)
    {
      var readAutoSeqValueResult = StandardInstrumentCommands.ReadMeasurementName(connection, currentValueIndex, encoding, ShouldCancel);
      if (readAutoSeqValueResult.WasCanceled)
      {
        HandlePossibleCancelRequest();
      }
      autoSeqValues.Add(readAutoSeqValueResult.Value);
      ReportProgress((100 * (currentValueIndex + numberOfValues)) / totalNumberOfValues);
    }

    // Save the result values here
    string autoSeqOutput = "";
    // A blank line is inserted before each line starting with "AUTOMEAS", except when nothing has
    // been written yet. For example, "AUTOMEAS 1","x","AUTOMEAS 2" gives "AUTOMEAS
    // 1\r\nx\r\n\r\nAUTOMEAS 2\r\n".
    foreach (var autoSeqValue in values)
    {
      if (autoSeqValue.StartsWith("AUTOMEAS") && !String.IsNullOrEmpty(autoSeqOutput))
        autoSeqOutput += "\r\n";
      autoSeqOutput += autoSeqValue + "\r\n";
    }
    // Save the autoseq values here
    string autoSeqList = "";
    foreach (var autoSeqValue in autoSeqValues)
    {
      // The names are grouped the same way, with groups split on lines starting with
      // "AUTOMEAS_NAME".
      if (autoSeqValue.StartsWith("AUTOMEAS_NAME") && !String.IsNullOrEmpty(autoSeqList))
        autoSeqList += "\r\n";
      autoSeqList += autoSeqValue + "\r\n";
    }

    // The resource names and their order are what the translator receives, and the info lines are
    // joined with CRLF.
    List<IciProjectResource> resources = new List<IciProjectResource>()
    {
        new IciProjectResource.Buffer("Project.mPro", "", Encoding.UTF8.GetBytes(autoSeqOutput)),
        new IciProjectResource.Buffer("AutoSeq.atpg", "", Encoding.UTF8.GetBytes(autoSeqList)),
        new IciProjectResource.Buffer("info.txt", "", Encoding.UTF8.GetBytes(String.Join("\r\n", instrumentInfoResult.Value))),
    };

    Mi3102MainProjectTranslator translator = new Mi3102MainProjectTranslator();
    IciProject project = translator.Compile(resources);

    ReportProgress(100);

    // All work above runs synchronously, so the returned task is already completed.
    return Task.FromResult(project);
  }
}
