/*
 * Reads raw vintage data from an instrument over an IPP connection, without compiling it. DoWork
 * hands DoDefaultWork to IppTools.UseIppCommunication. DoDefaultWork reads the instrument info to
 * choose an encoding, then reads the stored result and name counts, and then each result and name
 * by 1-based index while reporting progress. It returns the info lines paired with the results
 * followed by the names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ipp;


/// <summary>
/// Worker for downloading raw vintage data.
/// </summary>
internal class DownloadVintageDataWorker : InstrumentChannelWorkerBase<Tuple<List<string>, List<string>>>
{
  #region Members

  /// <summary>
  /// Instrument connection.
  /// </summary>
  IppConnection _ippConnection;

  #endregion

  #region Constructors

  /// <summary>
  /// Create worker instance.
  /// </summary>
  /// <param name="ippConnection">IPP communication connection.</param>
  /// <param name="channel"></param>
  public DownloadVintageDataWorker(IppConnection ippConnection, InstrumentChannel channel)
    : base(channel)
  {
    _ippConnection = ippConnection;
  }

  #endregion

  #region IInstrumentChannelWorker<Tuple<List<string>, List<string>>>

  /// <summary>
  /// Do the work.
  /// </summary>
  /// <returns>Instrument information values and raw measurement values.</returns>
  protected override Task<Tuple<List<string>, List<string>>> DoWork()
  {
    // DoDefaultWork receives the connection supplied by UseIppCommunication.
    return IppTools.UseIppCommunication(_ippConnection, (ipp) => DoDefaultWork(ipp));
  }

  #endregion

  /// <summary>
  /// Execute work
  /// </summary>
  /// <param name="connection"></param>
  private Task<Tuple<List<string>, List<string>>> DoDefaultWork(IppConnection connection)
  {
    // Read instrument info
    var instrumentInfoResult = StandardInstrumentCommands.GetInfo(connection, ShouldCancel);
    if (instrumentInfoResult.WasCanceled)
    {
      HandlePossibleCancelRequest();
    }

    // Read instrument type
    var instrument = InstrumentFactory.ParseFromMwhValues(instrumentInfoResult.Value.ToList());
    // The instrument language decides the encoding used to decode each result and name read later.
    var encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

    // Read number of stored results and names
    var readNumberOfResultsResult = StandardInstrumentCommands.GetStoredResultCount(connection, ShouldCancel);
    if (readNumberOfResultsResult.WasCanceled)
    {
      HandlePossibleCancelRequest();
    }

    var readNumberOfNamesResult = StandardInstrumentCommands.GetStoredNameCount(connection, ShouldCancel);
    if (readNumberOfNamesResult.WasCanceled)
    {
      HandlePossibleCancelRequest();
    }

    int numberOfValues = readNumberOfResultsResult.Value;
    int numberOfNames = readNumberOfNamesResult.Value;
    // Both loops report against this combined total. For example, 4 results and 1 name report 25,
    // 50, 75 and 100, and then (100*5)/5 = 100 again. With zero of both, no loop runs and no
    // division happens.
    int totalNumberOfValues = numberOfValues + numberOfNames;
    List<string> values = new List<string>(numberOfValues);
    for (int currentValueIndex = 1; currentValueIndex <= numberOfValues; ++currentValueIndex)
    {
      // A single result index may return several lines, all of which are appended.
      var readValueResult = StandardInstrumentCommands.ReadMeasurementResults(connection, currentValueIndex, encoding, ShouldCancel);
      if (readValueResult.WasCanceled)
      {
        HandlePossibleCancelRequest();
      }
      values.AddRange(readValueResult.Value);
      ReportProgress((100 * currentValueIndex) / totalNumberOfValues);
    }

    List<string> names = new List<string>(numberOfNames);
    for (int currentValueIndex = 1; currentValueIndex <= numberOfNames; ++currentValueIndex)
    {
      var readNameResult = StandardInstrumentCommands.ReadMeasurementName(connection, currentValueIndex, encoding, ShouldCancel);
      if (readNameResult.WasCanceled)
      {
        HandlePossibleCancelRequest();
      }
      names.Add(readNameResult.Value);
      ReportProgress((100 * (currentValueIndex + numberOfValues)) / totalNumberOfValues);
    }

    // Progress reaches 100 even when there was nothing to read.
    ReportProgress(100);

    // Combine results and names
    List<string> rawValues = new List<string>();
    // The output order is fixed: all result lines come first, then all names.
    if (values.Any())
      rawValues.AddRange(values);
    if (names.Any())
      rawValues.AddRange(names);

    // Both tuple items are new lists, copied from the info value and the combined list.
    var result = new Tuple<List<string>, List<string>>(new List<string>(instrumentInfoResult.Value), new List<string>(rawValues));
    return Task.FromResult(result);
  }
}
