/*
 * Downloads the stored measurement results and measurement names from an instrument over an IPP
 * connection, as a channel worker. DoWork hands the connection and GetStoredMeasurements to
 * IppTools.UseIppCommunication. GetStoredMeasurements reads the instrument info to pick a text
 * encoding, reads both stored counts, fetches each result and then each name by number, and
 * reports progress across both loops. The worker's value pairs the raw info lines with one list of
 * all result lines followed by all names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ipp;

internal class InstrumentDataReader : InstrumentChannelWorkerBase<Tuple<List<string>, List<string>>>
{
    /// <summary>
    /// Set once at construction and used for every command in the download.
    /// </summary>
    private IppConnection m_ippConnection;

    public InstrumentDataReader(IppConnection ippConnection, InstrumentChannel channel) : base(channel)
    {
        m_ippConnection = ippConnection;
    }

    private Task<Tuple<List<string>, List<string>>> GetStoredMeasurements(IppConnection connection)
    {
        CommandResult<IEnumerable<string>> langResult = StandardInstrumentCommands.GetInfo(connection, ShouldCancel);
        if (langResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        // The info lines are parsed into an instrument only to learn its language, which selects
        // the encoding passed to every read below.
        IciInstrument instrument = InstrumentFactory.ParseFromMwhValues(langResult.Value.ToList());
        Encoding languageEncoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

        CommandResult<int> resultCountResult = StandardInstrumentCommands.GetStoredResultCount(connection, ShouldCancel);
        if (resultCountResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        CommandResult<int> nameCountResult = StandardInstrumentCommands.GetStoredNameCount(connection, ShouldCancel);
        if (nameCountResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        int resultCount = resultCountResult.Value;
        int nameCount = nameCountResult.Value;
        // totalCount is the progress denominator: 3 results and 2 names give 5, so result 2
        // reports 100*2/5 = 40 and name 1 reports 100*(1+3)/5 = 80. With both counts zero neither
        // loop runs, so nothing is divided and only 100 is reported.
        int totalCount = resultCount + nameCount;

        List<string> results = new List<string>(resultCount);
        // Stored items are numbered from 1, so the loop runs from 1 to resultCount inclusive; a
        // single result read can return several lines, and all of them are kept.
        for (int i = 1; i <= resultCount; i++)
        {
            CommandResult<IEnumerable<string>> readResultResult = StandardInstrumentCommands.ReadMeasurementResults(connection, i, languageEncoding, ShouldCancel);
            if (readResultResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            results.AddRange(readResultResult.Value);

            ReportProgress(100 * i / totalCount);
        }

        List<string> names = new List<string>(nameCount);
        for (int i = 1; i <= nameCount; i++)
        {
            CommandResult<string> readNameResult = StandardInstrumentCommands.ReadMeasurementName(connection, i, languageEncoding, ShouldCancel);
            if (readNameResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            names.Add(readNameResult.Value);

            ReportProgress(100 * (i + resultCount) / totalCount);
        }

        ReportProgress(100);

        List<string> combined = new List<string>();
        if (results.Any())
            combined.AddRange(results);
        if (names.Any())
            combined.AddRange(names);

        // The info lines and the combined list are copied into new lists, and Task.FromResult
        // returns an already completed task, so all reading is done before this method returns.
        Tuple<List<string>, List<string>> result = new Tuple<List<string>, List<string>>(new List<string>(langResult.Value), new List<string>(combined));
        return Task.FromResult(result);
    }

    protected override Task<Tuple<List<string>, List<string>>> DoWork() => IppTools.UseIppCommunication(m_ippConnection, GetStoredMeasurements);
}
