/*
 * Runs one single test on an instrument over an IPP connection. BlackBoxLoopStart sends the test
 * definition with options from the configuration, and HandleBlackBoxResponse processes each reply.
 * The Start reply marks the loop as started and provides the test object stored in Result. Every
 * later single-test reply is added to that object's measurement and, where it has an event, passed
 * on to listeners. The End reply clears StayInBlackBoxLoop and makes Result the loop result, so
 * Start must come first for the other replies to have a test to attach to.
 */
using System;

using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;

using BlackBoxResponse = Ion.Sdk.Ici.BlackBoxResponse;
using ISingleTestConfiguration = Ion.Sdk.Ici.Channel.BlackBox.ISingleTestConfiguration;
using TouchTestMessage = Ion.Sdk.Ici.BlackBox.TouchTestMessage;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppStartSingleTestWorker : BlackBoxWorkerBase<IciSingleTest>
    {
        /// <summary>
        /// Kept because the response handler checks SendIntermediateResults again before raising
        /// intermediate-result events.
        /// </summary>
        private readonly ISingleTestConfiguration configuration;

        /// <summary>
        /// Test is the definition sent to the device, while Result is the object the device returns
        /// in its Start reply; results are attached to Result.
        /// </summary>
        private IciSingleTest Test { get; }
        private IciSingleTest Result { get; set; }

        public event EventHandler<BlackBoxResultEventArgs<(int stepIndex, int stepCount, int? snapshotSetIndex, int measurementId, IciMeasurementGraphStream stream)>> IntermediateResultStream;
        public event EventHandler<BlackBoxResultEventArgs<(int stepIndex, int stepCount, int measurementId, IciMeasurementResult result)>> IntermediateResult;
        public event EventHandler<BlackBoxResultEventArgs<TouchTestMessage>> TouchTest;

        internal IppStartSingleTestWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel, IciSingleTest test, ISingleTestConfiguration configuration)
            : base(ippConnection, instrumentChannel, configuration)
        {
            this.configuration = configuration;
            this.Test = test;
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

        /// <summary>
        /// Unlike the sequence command, these options, including touch test and configurator
        /// location, are set directly on the command.
        /// </summary>
        protected override void BlackBoxLoopStart()
        {
            var command = new BlackBoxCommand.StartSingleTest(Test)
            {
                HvPassword = configuration.HighVoltagePassword,
                SendIntermediateResults = configuration.SendIntermediateResults,
                TouchTest = configuration.TouchTestEnabled,
                ConfiguratorLocation = configuration.ConfiguratorLocation
            };

            BlackBox.BlackBoxService.SendCommand(IppConnection, command);
        }

        protected override void HandleBlackBoxResponse(BlackBoxResponse response)
        {
            switch (response)
            {
                // SingleTest.Start is itself a single-test response, as the sequence worker's
                // switch shows, so this case must stay above the next one; below it, Start would
                // reach AddResultToMeasurement while Result is still unset.
                case BlackBoxResponse.SingleTest.Start start:
                    IsBlackBoxLoopStarted = true;
                    Result = start.Payload;
                    break;

                case BlackBoxResponse.ISingleTestResponse res:
                    // Every other single-test reply, End included, is added to the measurement
                    // before the event dispatch below.
                    BlackBox.AddResultToMeasurement(res, Result);

                    switch (res)
                    {
                        case BlackBoxResponse.SingleTest.IntermediateResult result:
                            if (configuration.SendIntermediateResults)
                                OnIntermediateResult(new BlackBoxResultEventArgs<(int stepIndex, int stepCount, int measurementId, IciMeasurementResult result)>((0, 0, Result.Measurement.MeasurementId, result.Payload)));
                            break;

                        case BlackBoxResponse.SingleTest.IntermediateResultStream resultStream:
                            // The stream's own step index, count and snapshot-set index are passed
                            // through as received.
                            if (configuration.SendIntermediateResults)
                                OnIntermediateResultStream(new BlackBoxResultEventArgs<(int stepIndex, int stepCount, int? snapshotSetIndex, int measurementId, IciMeasurementGraphStream stream)>((resultStream.StepIndex, resultStream.StepCount, resultStream.Index, Result.Measurement.MeasurementId, resultStream.Payload)));
                            break;

                        case BlackBoxResponse.SingleTest.IconOn iconOn:
                            OnIconChanged(new BlackBoxIconChangedEventArgs(iconOn.Id, true));
                            break;

                        case BlackBoxResponse.SingleTest.IconOff iconOff:
                            OnIconChanged(new BlackBoxIconChangedEventArgs(iconOff.Id, false));
                            break;

                        case BlackBoxResponse.SingleTest.TouchTest touchTest:
                            OnTouchTest(new BlackBoxResultEventArgs<TouchTestMessage>(touchTest.Payload.Value));
                            break;

                        case BlackBoxResponse.SingleTest.MeasuringStatusOn measuringStatusOn:
                            OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOn.Id, true, measuringStatusOn.Value));
                            break;

                        case BlackBoxResponse.SingleTest.MeasuringStatusOff measuringStatusOff:
                            OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(measuringStatusOff.Id, false, measuringStatusOff.Value));
                            break;

                        case BlackBoxResponse.SingleTest.Actions actions:
                            OnActionsChanged(new BlackBoxActionsChangedEventArgs(actions.Payload));
                            break;

                        // The returned test object, with all results added, becomes the loop
                        // result, and the loop is told to stop.
                        case BlackBoxResponse.SingleTest.End _:
                            StayInBlackBoxLoop = false;
                            BlackBoxLoopResult = Result;
                            break;
                    }

                    break;
            }
        }
    }
}
