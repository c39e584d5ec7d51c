/*
 * Reads two text tables and the instrument info over an IPP connection and compiles them into an
 * IciProject with Mi3295MainProjectTranslator. The public DoWork passes the stored connection to
 * IppTools.UseIppCommunication, which runs the private overload. That overload reads the
 * instrument info and two table sizes, fetches each table entry by a 1-based index while reporting
 * progress, and joins each table into one carriage-return-separated buffer. It then wraps both
 * buffers and the instrument info as three UTF-8 resources for the translator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Communication.Standard;
using Ion.Sdk.Ici.Communication.Standard.MI3295;
using Ion.Sdk.Ici.Communication.Standard.MI3295.Translator;
using Ion.Sdk.Ipp;

internal class ProjectWorker :
    InstrumentChannelWorkerBase<IciProject>
{
        /// <summary>
        /// The connection that DoWork hands to IppTools.UseIppCommunication.
        /// </summary>
        private IppConnection m_ippConnection;
        private IciProjectInfo m_projectInfo;

    #region implement InstrumentChannelWorkerBase

    /// <inheritdoc/>
    protected override Task<IciProject> DoWork()
    {
        return IppTools.UseIppCommunication(m_ippConnection, DoWork);
    }

    #endregion

    #region constructor

    public ProjectWorker(
        IppConnection ippConnection,
        IciProjectInfo projectInfo,
        InstrumentChannel channel)
        : base(channel)
    {
        m_ippConnection = ippConnection;
        m_projectInfo = projectInfo;
    }

    #endregion

    #region private methods

    private Task<IciProject> DoWork(IppConnection ippConnection)
    {
        var instrumentResult = InstrumentCommands.ReadInstrumentInfo(ippConnection, ShouldCancel);

        var eventTableSizeResult = InstrumentCommands.ReadIntValue(ippConnection, ShouldCancel);
        var taskTableSizeResult = InstrumentCommands.ReadStatusValue(ippConnection, ShouldCancel);
        if (eventTableSizeResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        var instrument = InstrumentFactory.ParseFromMwhValues(instrumentResult.Value.ToList());
        // This encoding decodes every table entry read below.
        var encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

        var eventTableSize = eventTableSizeResult.Value;
        var taskTableSize = taskTableSizeResult.Value;
        // The combined size scales progress across both loops: sizes 2 and 2 give 25, 50, then 75,
        // 100. When both sizes are zero, no loop runs and no division happens.
        var resourceCount = eventTableSize + taskTableSize;

        var eventTable = new List<string>(eventTableSize);
        for (var index = 1; index <= eventTableSize; ++index)
        {
            // ReadTextLines may return several lines for one index, and all of them are appended
            // in order.
            var eventTableResult = InstrumentCommands.ReadTextLines(ippConnection, index, encoding, ShouldCancel);
            if (eventTableResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            eventTable.AddRange(eventTableResult.Value);

            ReportProgress(100 * index / resourceCount);
        }

        var subroutineTable = new List<string>(taskTableSize);
        for (var index = 1; index <= taskTableSize; ++index)
        {
            // The second table yields one string per index.
            var subroutineTableResult = InstrumentCommands.ReadText(ippConnection, index, encoding, ShouldCancel);
            if (subroutineTableResult.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }

            subroutineTable.Add(subroutineTableResult.Value);

            ReportProgress(100 * (index + eventTableSize) / resourceCount);
        }

        // Each line is appended with a trailing carriage return. When a line starts with the
        // decoded marker text and the buffer already has content, the decoded separator text is
        // added first, so the first entry never gets a separator.
        var eventBuffer = "";
        foreach (var line in eventTable)
        {
            if (line.StartsWith(ResourceTextDecoder.DecodeText("", 58952)) && !string.IsNullOrEmpty(eventBuffer))
                eventBuffer += ResourceTextDecoder.DecodeText("", 62625);
            eventBuffer = eventBuffer + line + CommonControlCharacters.CarriageReturn;
        }

        var subroutineBuffer = "";
        // The second table is joined the same way, with its own start marker but the same
        // separator text as the first.
        foreach (var line in subroutineTable)
        {
            if (line.StartsWith(ResourceTextDecoder.DecodeText("", 59727)) && !string.IsNullOrEmpty(subroutineBuffer))
                subroutineBuffer += ResourceTextDecoder.DecodeText("", 62625);
            subroutineBuffer = subroutineBuffer + line + CommonControlCharacters.CarriageReturn;
        }

        // project
        var resources = new List<IciProjectResource>(2)
        {
            new IciProjectResource.Buffer(Mi3295Utility.Defaults.StoredMeasurementResultsNameText, string.Empty, Encoding.UTF8.GetBytes(eventBuffer)),
            new IciProjectResource.Buffer(Mi3295Utility.Defaults.StoredMeasurementNamesNameText, string.Empty, Encoding.UTF8.GetBytes(subroutineBuffer)),
            new IciProjectResource.Buffer(Mi3295Utility.Defaults.StoredInstrumentData, string.Empty, Encoding.UTF8.GetBytes(string.Join(CommonControlCharacters.CarriageReturn, instrumentResult.Value)))
        };

        // The translator compiles three named UTF-8 buffers: the first table, the second table,
        // and the instrument info lines joined by carriage returns without a trailing one.
        var project = new Mi3295MainProjectTranslator().Compile(resources);

        // Reported after compiling, so 100 is still reached when both sizes are zero.
        ReportProgress(100);

        // Everything above runs synchronously, and the compiled project is returned as a completed
        // task.
        return Task.FromResult(project);
    }
    #endregion

}
