/*
 * Runs an auto sequence on a black-box instrument channel. Initialize sends a start command built
 * from the configuration. HandleResponse then sorts each incoming response into one of three
 * groups (auto-sequence, single-test or inspection), updates the worker's state and raises the
 * matching event. The overall status and appliance info become the final result when the sequence
 * End arrives. Single-test messages are added to the current test. Inspection messages are
 * gathered into a tree of custom inspections. Each group expects its Start message before the
 * others, because the later handlers read state that Start creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;

internal class BlackBoxAutoSequenceWorker : BlackBoxWorker<BlackBoxAutoSequenceResult<IciSingleTest>>, IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest>, IBlackBoxResultWorker<BlackBoxAutoSequenceResult<IciSingleTest>>, IBlackBoxWorker
{
    /// <summary>
    /// Maps a comma-separated list of value names, as sent by the device, to a matched data type
    /// id, ignoring case under the current culture. The field is static, so every worker instance
    /// shares it. Only successful matches are stored, so a name that matched nothing is searched
    /// again on each lookup.
    /// </summary>
    private static readonly Dictionary<string, int> DataTypeIds = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Kept here as well as passed to the base, so the auto-sequence options (password,
    /// memory-organizer saving, intermediate results, step info) can be read when the command is
    /// built and when responses arrive.
    /// </summary>
    private readonly Channel.BlackBox.IAutoSequenceConfiguration configuration;

    public BlackBoxAutoSequenceWorker(IppConnection connection, InstrumentChannel channel, string sequenceName, Channel.BlackBox.IAutoSequenceConfiguration configuration)
        : base(connection, channel, configuration)
    {
        this.configuration = configuration;
        SequenceName = sequenceName;
    }

    /// <summary>
    /// Raised at each single-test Start with the step index, step count and new test; missing
    /// indexes are reported as 0.
    /// </summary>
    public event EventHandler<BlackBoxEventArgs<(int, int, IciSingleTest)>> Progressed;

    /// <summary>
    /// Raised at each single-test End, right after ResultReceived, with the same arguments.
    /// </summary>
    public event EventHandler<BlackBoxEventArgs<(int, int, IciSingleTest)>> Notified;

    public event EventHandler<BlackBoxStepEndDecisionEventArgs> StepEndDecided;

    public event EventHandler<BlackBoxPauseEventArgs> Paused;

    public event EventHandler<BlackBoxResultEventArgs<(int, int, IciSingleTest)>> ResultReceived;

    /// <summary>
    /// Raised only when SendIntermediateResults is set, once per intermediate stream response;
    /// Index is passed through as the device reports it and may be null.
    /// </summary>
    public event EventHandler<BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int? Index, int MeasurementId, IciMeasurementGraphStream IciMeasurementGraphStream)>> GraphStreamReceived;

    public event EventHandler<BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int MeasurementId, IciMeasurementResult IciMeasurementResult)>> MeasurementResultReceived;

    public event EventHandler<BlackBoxResultEventArgs<BlackBox.TouchTestMessage>> TouchTestReceived;

    public event EventHandler<BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciCustomInspection IciCustomInspection)>> CustomInspectionReceived;

    private string SequenceName { get; }

    /// <summary>
    /// Last status from an auto-sequence Status response. It starts at Measuring1 and is copied
    /// into the final result at End.
    /// </summary>
    private GeneralStatus SequenceStatus { get; set; }

    /// <summary>
    /// Payload of the latest ApplianceInfo response; it stays null when none arrives before End.
    /// </summary>
    private ApplianceInfo Appliance { get; set; }

    /// <summary>
    /// The test that later single-test responses are added to; it is replaced at each single-test
    /// Start.
    /// </summary>
    private IciSingleTest CurrentSingleTest { get; set; }

    /// <summary>
    /// Last Status response of the current test. It is cleared at Start, so an End that follows no
    /// Status reports step 0 of 0.
    /// </summary>
    private BlackBoxResponse.SingleTest.Status CurrentStepStatus { get; set; }

    /// <summary>
    /// Inspection being collected. Name, CheckBox and EndDefinition use it without a null check, so
    /// they rely on an inspection Start having come first.
    /// </summary>
    private InspectionState CurrentInspection { get; set; }

    protected override void Initialize()
    {
        // The two SingleTest flags decide whether the device is asked for intermediate results and
        // step info; the password and memory-organizer option come straight from the
        // configuration.
        BlackBoxCommand.StartAutoSequence startAutoSequence = new BlackBoxCommand.StartAutoSequence(SequenceName)
        {
            HvPassword = configuration.HighVoltagePassword,
            SaveToMemoryOrganizer = configuration.SaveToMemoryOrganizer,
            SingleTest =
            {
                SendIntermediateResults = configuration.SendIntermediateResults,
                SendSequenceStepInfo = configuration.SendStepInfo
            }
        };
        BlackBox.BlackBoxService.SendCommand(base.ResultReceived, startAutoSequence);
        // Resets status, appliance and result, so calling Initialize again does not carry over
        // values from an earlier run.
        SequenceStatus = GeneralStatus.Measuring1;
        Appliance = null;
        Result = null;
    }

    /// <summary>
    /// Dispatches one response by the interface it implements. Auto-sequence types are checked
    /// first, then single-test, then inspection, and each group returns before the next, so a
    /// response is handled by one group at most. Response types that none of the branches name are
    /// ignored.
    /// </summary>
    protected override async Task HandleResponse(BlackBoxResponse response)
    {
        if (response is BlackBoxResponse.IAutoSequenceResponse autoSequenceResponse)
        {
            if (autoSequenceResponse is BlackBoxResponse.AutoSequence.Start)
            {
                // Errors are set to throw only from the moment the device acknowledges the
                // sequence start.
                ThrowOnError = true;
            }
            else if (autoSequenceResponse is BlackBoxResponse.AutoSequence.End)
            {
                // End stops the worker and packages whatever status and appliance info were last
                // received; both may still hold their initial values.
                IsRunning = false;
                Result = new BlackBoxAutoSequenceResult<IciSingleTest>(SequenceStatus, Appliance);
            }
            else if (autoSequenceResponse is BlackBoxResponse.AutoSequence.Status status)
            {
                SequenceStatus = status.Payload;
            }
            else if (autoSequenceResponse is BlackBoxResponse.AutoSequence.Pause pause)
            {
                OnPaused(new BlackBoxPauseEventArgs(pause));
            }
            else if (autoSequenceResponse is BlackBoxResponse.AutoSequence.StepEndDecision)
            {
                OnStepEndDecision(new BlackBoxStepEndDecisionEventArgs());
            }
            else if (autoSequenceResponse is BlackBoxResponse.AutoSequence.ApplianceInfo applianceInfo)
            {
                Appliance = applianceInfo.Payload;
            }
            else if (autoSequenceResponse is BlackBoxResponse.AutoSequence.MeasuringStatusOn measuringStatusOn)
            {
                OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOn.Id, true, measuringStatusOn.Value));
            }
            else if (autoSequenceResponse is BlackBoxResponse.AutoSequence.MeasuringStatusOff measuringStatusOff)
            {
                OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOff.Id, false, measuringStatusOff.Value));
            }

            return;
        }

        if (response is BlackBoxResponse.ISingleTestResponse singleTestResponse)
        {
            if (response is BlackBoxResponse.SingleTest.Start start)
            {
                // Start replaces the current test and returns before AddResultToMeasurementAsync,
                // so the start payload itself is never added as a result.
                CurrentSingleTest = start.Payload;
                CurrentStepStatus = null;
                OnSingleTestStarted(new BlackBoxEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)>((start.SequenceStepIndex.GetValueOrDefault(), start.SequenceStepCount.GetValueOrDefault(), CurrentSingleTest)));
                return;
            }

            // Every other single-test response, including Status and End, is passed with the
            // current test to AddResultToMeasurementAsync before its own branch runs.
            await BlackBox.AddResultToMeasurementAsync(singleTestResponse, CurrentSingleTest);

            if (singleTestResponse is BlackBoxResponse.SingleTest.IntermediateResult intermediateResult)
            {
                // The flag only stops the event; the intermediate result was already passed to
                // AddResultToMeasurementAsync above.
                if (configuration.SendIntermediateResults)
                {
                    OnMeasurementResult(new BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int MeasurementId, IciMeasurementResult IciMeasurementResult)>((intermediateResult.SequenceStepIndex.GetValueOrDefault(), intermediateResult.SequenceStepCount.GetValueOrDefault(), CurrentSingleTest.Measurement.MeasurementId, intermediateResult.Payload)));
                }
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.IntermediateResultStream intermediateResultStream)
            {
                if (configuration.SendIntermediateResults)
                {
                    // Unlike the other branches, the stream's StepIndex and StepCount are used as
                    // they are, with no 0 default.
                    OnGraphStreamResult(new BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int? Index, int MeasurementId, IciMeasurementGraphStream IciMeasurementGraphStream)>((intermediateResultStream.StepIndex, intermediateResultStream.StepCount, intermediateResultStream.Index, CurrentSingleTest.Measurement.MeasurementId, intermediateResultStream.Payload)));
                }
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.IconOn iconOn)
            {
                OnIconChanged(new BlackBoxIconChangedEventArgs(iconOn.Id, true));
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.IconOff iconOff)
            {
                OnIconChanged(new BlackBoxIconChangedEventArgs(iconOff.Id, false));
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.MeasuringStatusOn measuringStatusOn)
            {
                OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOn.Id, true, measuringStatusOn.Value));
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.MeasuringStatusOff measuringStatusOff)
            {
                OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOff.Id, false, measuringStatusOff.Value));
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.Actions actions)
            {
                OnActionsChanged(new BlackBoxActionsChangedEventArgs(actions.Payload));
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.TouchTest touchTest)
            {
                // The payload is nullable, and reading Value needs it to be present; otherwise
                // Value throws InvalidOperationException.
                BlackBox.TouchTestMessage? payload = touchTest.Payload;
                OnTouchTestResult(new BlackBoxResultEventArgs<BlackBox.TouchTestMessage>(payload.Value));
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.Status status)
            {
                CurrentStepStatus = status;
            }
            else if (singleTestResponse is BlackBoxResponse.SingleTest.End)
            {
                // The step position comes from the last Status response. For example, if no Status
                // arrived after Start, both results and end events carry (0, 0, test).
                int? sequenceStepIndex = CurrentStepStatus?.SequenceStepIndex;
                int? sequenceStepCount = CurrentStepStatus?.SequenceStepCount;
                OnSingleTestResult(new BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)>((sequenceStepIndex.GetValueOrDefault(), sequenceStepCount.GetValueOrDefault(), CurrentSingleTest)));
                OnSingleTestEnded(new BlackBoxEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)>((sequenceStepIndex.GetValueOrDefault(), sequenceStepCount.GetValueOrDefault(), CurrentSingleTest)));
            }

            return;
        }

        if (response is BlackBoxResponse.IInspectionResponse inspectionResponse)
        {
            if (response is BlackBoxResponse.Inspection.Start start)
            {
                // A new state object drops any checkboxes left over from an earlier inspection,
                // and a missing step index or count becomes 0.
                CurrentInspection = new InspectionState
                {
                    RootInspection = start.Payload,
                    StepIndex = start.SequenceStepIndex.GetValueOrDefault(),
                    StepCount = start.SequenceStepCount.GetValueOrDefault()
                };
                return;
            }

            if (inspectionResponse is BlackBoxResponse.Inspection.Name name)
            {
                // The Name payload is a pair: the display name, and a comma-separated list of
                // value names that is resolved to a data type id.
                CurrentInspection.RootInspection.Name = name.Payload.Item1;
                IciCustomInspection rootInspection = CurrentInspection.RootInspection;
                rootInspection.DataType = await GetDataTypeIdAsync(name.Payload.Item2);
            }
            else if (inspectionResponse is BlackBoxResponse.Inspection.CheckBox checkBox)
            {
                CurrentInspection.CheckBoxes.Add(checkBox);
            }
            else if (inspectionResponse is BlackBoxResponse.Inspection.EndDefinition)
            {
                // The tree is built before the event fires, so handlers receive the root with its
                // children already attached.
                await CurrentInspection.BuildInspectionAsync();
                OnCustomInspectionResult(new BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciCustomInspection IciCustomInspection)>((CurrentInspection.StepIndex, CurrentInspection.StepCount, CurrentInspection.RootInspection)));
            }
        }
    }

    /// <summary>
    /// Copies the delegate to a local before the null check, so an unsubscribe that runs between
    /// the check and the call cannot leave a null to invoke. The other On methods below follow the
    /// same pattern.
    /// </summary>
    protected void OnSingleTestStarted(BlackBoxEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)> args)
    {
        EventHandler<BlackBoxEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)>> eventHandler = Progressed;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    protected void OnSingleTestEnded(BlackBoxEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)> args)
    {
        EventHandler<BlackBoxEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)>> eventHandler = Notified;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    protected void OnStepEndDecision(BlackBoxStepEndDecisionEventArgs args)
    {
        EventHandler<BlackBoxStepEndDecisionEventArgs> eventHandler = StepEndDecided;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    protected void OnPaused(BlackBoxPauseEventArgs args)
    {
        EventHandler<BlackBoxPauseEventArgs> eventHandler = Paused;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    /// <summary>
    /// Fed by single-test End, and always raised just before OnSingleTestEnded for the same test.
    /// </summary>
    protected void OnSingleTestResult(BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)> args)
    {
        EventHandler<BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciSingleTest SingleTest)>> eventHandler = ResultReceived;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    protected void OnMeasurementResult(BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int MeasurementId, IciMeasurementResult IciMeasurementResult)> args)
    {
        EventHandler<BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int MeasurementId, IciMeasurementResult IciMeasurementResult)>> eventHandler = MeasurementResultReceived;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    protected void OnGraphStreamResult(BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int? Index, int MeasurementId, IciMeasurementGraphStream IciMeasurementGraphStream)> args)
    {
        EventHandler<BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, int? Index, int MeasurementId, IciMeasurementGraphStream IciMeasurementGraphStream)>> eventHandler = GraphStreamReceived;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    protected void OnTouchTestResult(BlackBoxResultEventArgs<BlackBox.TouchTestMessage> args)
    {
        EventHandler<BlackBoxResultEventArgs<BlackBox.TouchTestMessage>> eventHandler = TouchTestReceived;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    /// <summary>
    /// Called once per EndDefinition with the root inspection and the step position recorded at
    /// inspection Start.
    /// </summary>
    protected void OnCustomInspectionResult(BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciCustomInspection IciCustomInspection)> args)
    {
        EventHandler<BlackBoxResultEventArgs<(int SequenceStepIndex, int SequenceStepCount, IciCustomInspection IciCustomInspection)>> eventHandler = CustomInspectionReceived;
        if (eventHandler == null)
        {
            return;
        }

        eventHandler(this, args);
    }

    /// <summary>
    /// Splits the name on commas and trims each part, then returns the id of the first listed data
    /// type whose predefined value names match that list, ignoring case. For example, "Pass, Fail"
    /// matches a type with predefined names {fail, pass} in any order, but not one with {Pass,
    /// Fail, Skip}, because the counts differ. A match is cached; no match returns 0.
    /// </summary>
    private static async Task<int> GetDataTypeIdAsync(string typeName)
    {
        if (DataTypeIds.TryGetValue(typeName, out int dataTypeId))
        {
            return dataTypeId;
        }

        List<string> valueNames = typeName.Split(',').Select(name => name.Trim()).ToList();
        foreach (MeasurementInspectionDataTypeInfo dataType in DataDisplayInfos.MeasurementInspectionDataTypeInfoList)
        {
            IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo> predefinedValues = await dataType.GetPredefinedValueInfoListAsync();
            HashSet<string> predefinedNames = new HashSet<string>(predefinedValues.Select(value => value.Name), StringComparer.OrdinalIgnoreCase);
            // Equal counts plus every part being contained give the match, without needing the
            // same order.
            if (predefinedNames.Count == valueNames.Count && valueNames.TrueForAll(predefinedNames.Contains))
            {
                DataTypeIds[typeName] = dataType.Id;
                return dataType.Id;
            }
        }

        return 0;
    }

    /// <summary>
    /// Holds one inspection definition between its Start and EndDefinition: the root node, the raw
    /// checkbox messages in the order they arrived, and the step position.
    /// </summary>
    private class InspectionState
    {
        public IciCustomInspection RootInspection { get; set; }

        public List<BlackBoxResponse.Inspection.CheckBox> CheckBoxes { get; set; } = new List<BlackBoxResponse.Inspection.CheckBox>();

        public int StepIndex { get; set; }

        public int StepCount { get; set; }

        public async Task BuildInspectionAsync()
        {
            IciCustomInspection rootInspection = RootInspection;
            List<BlackBoxResponse.Inspection.CheckBox> checkBoxes = CheckBoxes;
            // When there is no root or no checkbox, nothing is built and the root is left as the
            // Name step set it.
            if (rootInspection == null || checkBoxes.Count == 0)
            {
                return;
            }

            Dictionary<string, IciCustomInspection> inspectionsByGuid = new Dictionary<string, IciCustomInspection>();
            // The first pass creates a node for every checkbox, keyed by its Id, before any
            // linking, so a parent listed after its child can still be found.
            checkBoxes.ForEach(checkBox => inspectionsByGuid[checkBox.Payload.Id] = new IciCustomInspection { Name = checkBox.Payload.Name, Guid = checkBox.Payload.Id });

            foreach (BlackBoxResponse.Inspection.CheckBox checkBox in checkBoxes)
            {
                IciCustomInspection inspection = inspectionsByGuid[checkBox.Payload.Id];
                // A parent id that names no checkbox attaches the node to the root. For example, A
                // with an unknown parent and B with parent A give root → A → B.
                IciCustomInspection parent = inspectionsByGuid.TryGetValue(checkBox.Payload.ParentId, out IciCustomInspection found) ? found : rootInspection;
                inspection.Parent = parent;
                parent.Children.Add(inspection);
                // Each checkbox's status values are resolved to a data type id the same way the
                // root's name is.
                inspection.DataType = await GetDataTypeIdAsync(checkBox.Payload.StatusValues);
            }
        }
    }
}
