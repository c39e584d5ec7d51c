/*
 * Runs an automatic test sequence on an instrument over an IPP connection. BlackBoxLoopStart sends
 * the start command with options from the configuration and resets the per-run state.
 * HandleBlackBoxResponse then sorts each device response into one of three groups: sequence-level,
 * single-test or inspection. Each group updates shared state (overall status, appliance info, the
 * current single test and its last status, the inspection being built) and raises the matching
 * event. A test's Start must come before that test's other responses, because they attach results
 * to the test it stored, and an inspection's Start must come before its Name, CheckBox and
 * EndDefinition messages. The sequence End builds the loop result and clears StayInBlackBoxLoop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;

using BlackBoxResponse = Ion.Sdk.Ici.BlackBoxResponse;
using IAutoSequenceConfiguration = Ion.Sdk.Ici.Channel.BlackBox.IAutoSequenceConfiguration;
using TouchTestMessage = Ion.Sdk.Ici.BlackBox.TouchTestMessage;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    /// <summary>
    /// Produces one BlackBoxAutoSequenceResult per run and reports each single test of the sequence
    /// through its events.
    /// </summary>
    internal class IppStartAutoSequenceWorker : BlackBoxWorkerBase<BlackBoxAutoSequenceResult<IciSingleTest>>, IBlackBoxAutoSequenceWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest>
    {
        /// <summary>
        /// Kept after construction because HandleBlackBoxResponse reads SendIntermediateResults
        /// again to decide whether intermediate results become events.
        /// </summary>
        private readonly IAutoSequenceConfiguration configuration;

        private string Name { get; }
        /// <summary>
        /// Reset to GeneralError at every start and overwritten only by sequence Status responses,
        /// so a run that ends without any Status reports GeneralError.
        /// </summary>
        private GeneralStatus Status { get; set; }
        private ApplianceInfo ApplianceInfo { get; set; }

        /// <summary>
        /// Replaced on each single-test Start; every later single-test response is attached to this
        /// object until the next Start.
        /// </summary>
        private IciSingleTest SingleTest { get; set; }

        /// <summary>
        /// Cleared on each single-test Start, so the step index and count reported at End come only
        /// from that test's own Status response, or are 0 if none arrived.
        /// </summary>
        private BlackBoxResponse.SingleTest.Status SingleTestStatus { get; set; }
        
        /// <summary>
        /// Created fresh on each inspection Start; the Name, CheckBox and EndDefinition cases
        /// expect it to exist already.
        /// </summary>
        private InspectionBuffer InspectionData { get; set; }

        /// <summary>
        /// Collects the messages that define one custom inspection until EndDefinition, when they
        /// are turned into a tree.
        /// </summary>
        private class InspectionBuffer
        {
            public IciCustomInspection Inspection { get; set; }
            /// <summary>
            /// Kept in arrival order; as used below, Item1 is the name, Item2 the comma-separated
            /// value text, Item3 the id and Item4 the parent id.
            /// </summary>
            public List<BlackBoxResponse.Inspection.CheckBox> CheckBoxes { get; set; } = new List<BlackBoxResponse.Inspection.CheckBox>();
            public int StepIndex { get; set; }
            public int StepCount { get; set; }

            /// <summary>
            /// Builds the tree in two passes: first one node per checkbox keyed by id, then each
            /// node is linked to its parent, so a child may name a parent that arrives later. For
            /// example, A(id "1", parent unknown) and B(id "2", parent "1") give inspection→A→B.
            /// </summary>
            public void ConnectInspectionChildren()
            {
                var inspection = Inspection;
                var checkBoxes = CheckBoxes;

                // Without a root or any checkbox there is nothing to link, and the inspection's
                // children stay as they are.
                if (inspection == null || checkBoxes.Count == 0)
                    return;

                var childrenById = new Dictionary<string, IciCustomInspection>();

                // With a duplicate id the later checkbox's node replaces the earlier one in the
                // lookup.
                checkBoxes.ForEach(c => childrenById[c.Payload.Item3] = new IciCustomInspection { Name = c.Payload.Item1, Guid = c.Payload.Item3 });
                checkBoxes.ForEach(checkBox =>
                {
                    var child = childrenById[checkBox.Payload.Item3];
                    // A parent id that names no checkbox places the node directly under the root
                    // inspection.
                    var parent = childrenById.ContainsKey(checkBox.Payload.Item4) ? childrenById[checkBox.Payload.Item4] : inspection;
                    child.Parent = parent;
                    parent.Children.Add(child);
                    child.DataType = GetInspectionDataType(checkBox.Payload.Item2);
                });
            }
        }
        

        /// <summary>
        /// In these tuples, step index and count fall back to 0 when the device leaves them out.
        /// </summary>
        public event EventHandler<BlackBoxEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)>> TestStarted;
        public event EventHandler<BlackBoxEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)>> TestEnded;
        public event EventHandler<BlackBoxStepEndDecisionEventArgs> StepEndDecision;
        public event EventHandler<BlackBoxPauseEventArgs> Pause;
        public event EventHandler<BlackBoxResultEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)>> Result;
        public event EventHandler<BlackBoxResultEventArgs<(int stepIndex, int stepCount, int? snapshotSetIndex, int measurementId, IciMeasurementGraphStream stream)>> IntermediateResultStream;
        public event EventHandler<BlackBoxResultEventArgs<(int stepIndex, int stepCount, int measurementId, IciMeasurementResult result)>> IntermediateResult;
        public event EventHandler<BlackBoxResultEventArgs<TouchTestMessage>> TouchTest;
        public event EventHandler<BlackBoxResultEventArgs<(int stepIndex, int stepCount, IciCustomInspection inspection)>> PerformInspection;

        public IppStartAutoSequenceWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel, string name, 
              IAutoSequenceConfiguration configuration) 
              : base(ippConnection, instrumentChannel, configuration)
        {
            this.configuration = configuration;
            this.Name = name;
        }

        protected override void BlackBoxLoopStart()
        {
            // Intermediate-result and step-info flags sit in the nested single-test options of the
            // command, not on the command itself.
            var command = new BlackBoxCommand.StartAutoSequence(Name)
            {
                HvPassword = configuration.HighVoltagePassword,
                SaveToMemoryOrganizer = configuration.SaveToMemoryOrganizer,
                SingleTest =
                {
                    SendIntermediateResults = configuration.SendIntermediateResults,
                    SendSequenceStepInfo = configuration.SendStepInfo
                }
            };

            BlackBox.BlackBoxService.SendCommand(IppConnection, command);

            // Reset after sending so that nothing from an earlier run leaks into this run's
            // result; ApplianceInfo stays null unless an ApplianceInfo response arrives.
            Status = GeneralStatus.GeneralError;
            ApplianceInfo = null;

            BlackBoxLoopResult = null;
        }

        protected override void HandleBlackBoxResponse(BlackBoxResponse response)
        {
            switch (response)
            {
                // Sequence-level responses only update the overall state or raise events; none of
                // them touches SingleTest.
                case BlackBoxResponse.IAutoSequenceResponse res:

                    switch (res)
                    {
                        case BlackBoxResponse.AutoSequence.Start _:
                            IsBlackBoxLoopStarted = true;
                            break;
                        case BlackBoxResponse.AutoSequence.End _:
                            StayInBlackBoxLoop = false;
                            // Takes whatever Status and ApplianceInfo were last received, so its
                            // values depend on those responses arriving before End.
                            BlackBoxLoopResult = new BlackBoxAutoSequenceResult<IciSingleTest>(Status, ApplianceInfo);
                            break;
                        case BlackBoxResponse.AutoSequence.Status status:
                            Status = status.Payload;
                            break;
                        case BlackBoxResponse.AutoSequence.Pause pause:
                            OnPause(new BlackBoxPauseEventArgs(pause));
                            break;
                        case BlackBoxResponse.AutoSequence.StepEndDecision _:
                            OnStepEndDecision(new BlackBoxStepEndDecisionEventArgs());
                            break;
                        case BlackBoxResponse.AutoSequence.ApplianceInfo info:
                            ApplianceInfo = info.Payload;
                            break;
                        case BlackBoxResponse.AutoSequence.MeasuringStatusOn measuringStatusOn:
                            OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOn.Id, true, measuringStatusOn.Value));
                            break;
                        case BlackBoxResponse.AutoSequence.MeasuringStatusOff measuringStatusOff:
                            OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOff.Id, false, measuringStatusOff.Value));
                            break;
                    }

                    break;

                // Single-test responses for the step currently running inside the sequence.
                case BlackBoxResponse.ISingleTestResponse res:

                    switch (res)
                    {
                        case BlackBoxResponse.SingleTest.Start start:
                            SingleTest = start.Payload;
                            // Clears the previous test's status so its step numbers are not reused
                            // at this test's End.
                            SingleTestStatus = null;

                            OnTestStarted(new BlackBoxEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)>((start.SequenceStepIndex.GetValueOrDefault(), start.SequenceStepCount.GetValueOrDefault(), SingleTest)));
                            break;

                        default:
                            // Every single-test response other than Start, including Status and
                            // End, is passed with the current test to AddResultToMeasurement
                            // before any event is raised.
                            BlackBox.AddResultToMeasurement(res, SingleTest);

                            switch (res)
                            {
                                case BlackBoxResponse.SingleTest.IntermediateResult result:
                                    // The result has already been added to the measurement above;
                                    // the flag only controls whether listeners are told.
                                    if (!configuration.SendIntermediateResults)
                                        break;
                                    
                                    OnIntermediateResult(new BlackBoxResultEventArgs<(int stepIndex, int stepCount, int measurementId, IciMeasurementResult result)>((result.SequenceStepIndex.GetValueOrDefault(), result.SequenceStepCount.GetValueOrDefault(), SingleTest.Measurement.MeasurementId, result.Payload)));
                                    break;
                                case BlackBoxResponse.SingleTest.IntermediateResultStream resultStream:
                                    if (!configuration.SendIntermediateResults)
                                        break;
                                    
                                    // The stream carries its own non-nullable step index and
                                    // count, plus an optional snapshot-set index.
                                    OnIntermediateResultStream(new BlackBoxResultEventArgs<(int stepIndex, int stepCount, int? snapshotSetIndex, int measurementId, IciMeasurementGraphStream stream)>((resultStream.StepIndex, resultStream.StepCount, resultStream.Index, SingleTest.Measurement.MeasurementId, resultStream.Payload)));
                                    break;
                                case BlackBoxResponse.SingleTest.IconOn iconOn:
                                    OnIconChanged(new BlackBoxIconChangedEventArgs(iconOn.Id, true));
                                    break;
                                case BlackBoxResponse.SingleTest.IconOff iconOff:
                                    OnIconChanged(new BlackBoxIconChangedEventArgs(iconOff.Id, false));
                                    break;
                                case BlackBoxResponse.SingleTest.MeasuringStatusOn measuringStatusOn:
                                    OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOn.Id, true, measuringStatusOn.Value));
                                    break;
                                case BlackBoxResponse.SingleTest.MeasuringStatusOff measuringStatusOff:
                                    OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOff.Id, false, measuringStatusOff.Value));;
                                    break;
                                case BlackBoxResponse.SingleTest.Actions actions:
                                    OnActionsChanged(new BlackBoxActionsChangedEventArgs(actions.Payload));
                                    break;
                                case BlackBoxResponse.SingleTest.TouchTest touchTest:
                                    OnTouchTest(new BlackBoxResultEventArgs<TouchTestMessage>(touchTest.Payload.Value));
                                    break;
                                case BlackBoxResponse.SingleTest.Status status1:
                                    // Stored only for its step index and count, which the End case
                                    // reads.
                                    SingleTestStatus = status1;
                                    break;
                                case BlackBoxResponse.SingleTest.End _:
                                    // Result is raised before TestEnded, and both receive the same
                                    // step numbers and test object.
                                    OnResult(new BlackBoxResultEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)>(((SingleTestStatus?.SequenceStepIndex).GetValueOrDefault(), (SingleTestStatus?.SequenceStepCount).GetValueOrDefault(), SingleTest)));
                                    OnTestEnded(new BlackBoxEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)>(((SingleTestStatus?.SequenceStepIndex).GetValueOrDefault(), (SingleTestStatus?.SequenceStepCount).GetValueOrDefault(), SingleTest)));
                                    break;
                            }

                            break;
                    }

                    break;

                // Inspection responses build a custom inspection definition that listeners are
                // asked to perform.
                case BlackBoxResponse.IInspectionResponse res:

                    switch (res)
                    {
                        case BlackBoxResponse.Inspection.Start start:
                            // Starting a new inspection discards any buffer left from an earlier
                            // one.
                            InspectionData = new InspectionBuffer { Inspection = start.Payload, StepIndex = start.SequenceStepIndex.GetValueOrDefault(), StepCount = start.SequenceStepCount.GetValueOrDefault() };
                            break;

                        case BlackBoxResponse.Inspection.Name name:
                            InspectionData.Inspection.Name = name.Payload.Item1;
                            // Item2 is the comma-separated value text, converted here the same way
                            // as for each checkbox.
                            InspectionData.Inspection.DataType = GetInspectionDataType(name.Payload.Item2);
                            break;

                        case BlackBoxResponse.Inspection.CheckBox checkBox:
                            InspectionData.CheckBoxes.Add(checkBox);
                            break;

                        case BlackBoxResponse.Inspection.EndDefinition _:
                            // The children are linked before the event, so handlers see the whole
                            // tree.
                            InspectionData.ConnectInspectionChildren();
                            OnPerformInspection(new BlackBoxResultEventArgs<(int stepIndex, int stepCount, IciCustomInspection inspection)>((InspectionData.StepIndex, InspectionData.StepCount, InspectionData.Inspection)));
                            break;
                    }

                    break;
            }
        }

        protected void OnTestStarted(BlackBoxEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)> args)
        {
            TestStarted?.Invoke(this, args);
        }

        protected void OnTestEnded(BlackBoxEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)> args)
        {
            TestEnded?.Invoke(this, args);
        }

        protected void OnStepEndDecision(BlackBoxStepEndDecisionEventArgs e)
        {
            StepEndDecision?.Invoke(this, e);
        }

        protected void OnPause(BlackBoxPauseEventArgs e)
        {
            Pause?.Invoke(this, e);
        }

        protected void OnResult(BlackBoxResultEventArgs<(int stepIndex, int stepCount, IciSingleTest singleTest)> e)
        {
            Result?.Invoke(this, e);
        }

        protected void OnIntermediateResult(BlackBoxResultEventArgs<(int stepIndex, int stepCount, int measurementId, IciMeasurementResult result)> e)
        {
            IntermediateResult?.Invoke(this, e);
        }

        protected void OnIntermediateResultStream(BlackBoxResultEventArgs<(int stepIndex, int stepCount, int? snapshotSetIndex, int measurementId, IciMeasurementGraphStream stream)> e)
        {
            IntermediateResultStream?.Invoke(this, e);
        }

        protected void OnTouchTest(BlackBoxResultEventArgs<TouchTestMessage> e)
        {
            TouchTest?.Invoke(this, e);
        }

        protected void OnPerformInspection(BlackBoxResultEventArgs<(int stepIndex, int stepCount, IciCustomInspection inspection)> e)
        {
            PerformInspection?.Invoke(this, e);
        }
        
        /// <summary>
        /// Static, so it is shared by every worker instance; lookups ignore case under the current
        /// culture, and only successful matches are stored.
        /// </summary>
        private static readonly Dictionary<string, int> cachedInspectionDatatTypesByText = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Splits the text on commas and trims each part, then returns the id of the first data
        /// type whose predefined value names match the parts in count and content, ignoring case.
        /// For example, "Pass, Fail" becomes ["Pass","Fail"] and matches a type whose names are
        /// {pass, fail}.
        /// </summary>
        private static int GetInspectionDataType(string statusValuesText)
        {
            if (cachedInspectionDatatTypesByText.ContainsKey(statusValuesText))
                return cachedInspectionDatatTypesByText[statusValuesText];
            
            var statuses = statusValuesText.Split(',').Select(c => c.Trim()).ToList();

            foreach (var dataType in DataDisplayInfos.MeasurementInspectionDataTypeInfoList)
            {
                var statusTypeStatuses = new HashSet<string>(dataType.PredefinedValueInfoList.Select(c => c.Name), StringComparer.OrdinalIgnoreCase);

                // The count check is what stops a list that is only a subset of a type's names
                // from matching.
                if (statusTypeStatuses.Count != statuses.Count)
                    continue;
                
                if (!statuses.TrueForAll(status => statusTypeStatuses.Contains(status)))
                    continue;

                cachedInspectionDatatTypesByText[statusValuesText] = dataType.Id;

                return dataType.Id;
            }

            // 0 means no data type matched; because it is not cached, the same text is scanned
            // again next time.
            return 0;
        }
    }
}
