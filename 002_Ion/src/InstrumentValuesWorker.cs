/*
 * Reads instrument information and two sets of text descriptions over an IPP connection and
 * returns them as a pair of string lists. The public DoWork passes the stored connection to
 * IppTools.UseIppCommunication, which runs the private overload with it. That overload reads the
 * instrument info, derives a text encoding from its language, reads two counts, then fetches each
 * text item by a 1-based index and reports progress across both loops.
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

internal class InstrumentValuesWorker :
    InstrumentChannelWorkerBase<Tuple<List<string>, List<string>>>
{
    #region private fields

    /// <summary>
    /// The connection that DoWork passes to IppTools.UseIppCommunication.
    /// </summary>
    private IppConnection m_ippConnection;
    #endregion

    #region implement InstrumentChannelWorkerBase

    /// <inheritdoc/>
    protected override Task<Tuple<List<string>, List<string>>> DoWork()
    {
        return IppTools.UseIppCommunication(m_ippConnection, DoWork);
    }

    #endregion

    #region constructor

    public InstrumentValuesWorker(
        IppConnection ippConnection,
        InstrumentChannel channel)
        : base(channel)
    {
        m_ippConnection = ippConnection;
    }
    #endregion

    #region private methods

    private Task<Tuple<List<string>, List<string>>> DoWork(IppConnection ippConnection)
    {
        // Every read below passes ShouldCancel and calls HandlePossibleCancelRequest when the
        // result has WasCanceled set.
        var instrumentResult = InstrumentCommands.ReadInstrumentInfo(ippConnection, ShouldCancel);
        if (instrumentResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        var instrument = InstrumentFactory.ParseFromMwhValues(instrumentResult.Value.ToList());
        // This encoding decodes every text read in both loops.
        var encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

        var fwsPrmCountResult = InstrumentCommands.ReadIntValue(ippConnection, ShouldCancel);
        if (fwsPrmCountResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        var hwsPrmCountResult = InstrumentCommands.ReadStatusValue(ippConnection, ShouldCancel);
        if (hwsPrmCountResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        var fwsPrmCount = fwsPrmCountResult.Value;
        var hwsPrmCount = hwsPrmCountResult.Value;
        // Progress is scaled by the combined count, so it runs across both loops: counts 3 and 2
        // give 20, 40, 60, then 80, 100. When both counts are zero, neither loop runs and the
        // division is never reached.
        var prmCount = fwsPrmCount + hwsPrmCount;

        // ReadTextLines can return several lines for one index, so this list may grow past its
        // initial capacity.
        var firstDescriptions = new List<string>(fwsPrmCount);
        for (var index = 1; index <= fwsPrmCount; ++index)
        {
            var descriptionResult = InstrumentCommands.ReadTextLines(ippConnection, index, encoding, ShouldCancel);
            if (descriptionResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            firstDescriptions.AddRange(descriptionResult.Value);

            ReportProgress(100 * index / prmCount);
        }

        var secondDescriptions = new List<string>(hwsPrmCount);
        for (var index = 1; index <= hwsPrmCount; ++index)
        {
            // Each index here yields a single string.
            var descriptionResult = InstrumentCommands.ReadText(ippConnection, index, encoding, ShouldCancel);
            if (descriptionResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            secondDescriptions.Add(descriptionResult.Value);

            ReportProgress(100 * (index + fwsPrmCount) / prmCount);
        }

        // Makes sure 100 is reported even when both counts are zero.
        ReportProgress(100);

        var initializationList = new List<string>();
        if (firstDescriptions.Any())
            initializationList.AddRange(firstDescriptions);
        if (secondDescriptions.Any())
            initializationList.AddRange(secondDescriptions);

        // Item1 holds a copy of the raw instrument info, and Item2 holds the first-loop lines
        // followed by the second-loop texts.
        var masterWeek = new Tuple<List<string>, List<string>>(
            new List<string>(instrumentResult.Value),
            new List<string>(initializationList));

        // All the work runs synchronously, and the result is wrapped in a completed task.
        return Task.FromResult(masterWeek);
    }

    #endregion
}
