/*
 * Relays one instrument channel's black-box runs, which are single tests and auto sequences,
 * between their workers and the static Channel.BlackBox message bus. A start method creates a
 * worker under a lock, attaches handlers that turn worker events into Channel.BlackBox messages
 * tagged with this instance and the worker, starts the worker and returns a task that the worker's
 * Finished handler completes. Responses published back on the bus for this instance are routed to
 * the worker they name. The instance also serves as the configuration object handed to the
 * channel, so flags set for one run stay set for later runs. The TRACE symbol is defined so the
 * Trace.TraceInformation calls are compiled in.
 */
#define TRACE

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ion.Sdk.Idi;
using Ion.Sdk.Ddr;
using Ion.Sdk.Logging;
using Ion.Sdk.Ipp;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Serilog;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Implements three configuration interfaces explicitly, so their properties are reachable only
    /// through those interface types, as the start methods do by assigning this to an interface
    /// variable.
    /// </summary>
    internal sealed class BlackBoxChannelTaskSource : IBlackBoxChannelTaskSource, IDisposable, Channel.BlackBox.IConfiguration, Channel.BlackBox.ISingleTestConfiguration, Channel.BlackBox.IAutoSequenceConfiguration
    {
        readonly InstrumentChannel channel;
        /// <summary>
        /// Default timeout in milliseconds, used by StartAsync when the caller passes a timeout of
        /// zero or less.
        /// </summary>
        readonly int receiveTimeout = 10000;
        /// <summary>
        /// Guards the check-then-create sequence in CheckAndCreateWorker, so two start calls cannot
        /// both pass the started checks and replace each other's worker field inside that sequence.
        /// </summary>
        readonly object syncObject = new object();
        /// <summary>
        /// Current single-test worker; it is cleared by the Finished handler only while it still
        /// refers to the worker that finished.
        /// </summary>
        IBlackBoxWorker singleTestWorker = null;
        IBlackBoxWorker autosequenceWorker = null;
        /// <summary>
        /// Holds the bus subscription made in the constructor; Dispose releases every entry.
        /// </summary>
        readonly List<IDisposable> subscriptions = new List<IDisposable>();
        string blackBoxPassword = string.Empty;
        string highVoltagePassword = string.Empty;
        string configuratorLocation = string.Empty;

        internal BlackBoxChannelTaskSource(InstrumentChannel channel)
        {
            this.channel = channel;
            // Listens for every response on the bus but keeps only those whose Channel is equal to
            // this instance; Equals is not overridden here, so that is a reference check.
            subscriptions.Add(Channel.BlackBox.Get<Channel.BlackBox.Message.Response>().Where(response => Equals(response.Channel)).Subscribe(SendResponse));
        }

        /// <summary>
        /// Dispatches a response by its runtime type; the first matching type wins, and a response
        /// with no worker attached is dropped without a trace line.
        /// </summary>
        private void SendResponse(Channel.BlackBox.Message.Response response)
        {
            Trace.TraceInformation("Send response");

            var text = response as Channel.BlackBox.Message.TextResponse;
            if (!(text is null))
            {
                Trace.TraceInformation("  Text response");
                var worker = response.Worker;
                if (worker is null)
                {
                    return;
                }
                // The request behind the response is cast to Channel.BlackBox.Message.Request, so
                // a response built from another request type throws InvalidCastException here.
                worker.ReplyToMessage(((Channel.BlackBox.Message.Request)text.GetRequest()).Message, text.Text);
                return;
            }

            var button = response as Channel.BlackBox.Message.ButtonResponse;
            if (!(button is null))
            {
                Trace.TraceInformation("  Button response");
                var worker = response.Worker;
                if (worker is null)
                {
                    return;
                }
                worker.ReplyToMessage(((Channel.BlackBox.Message.Request)button.GetRequest()).Message, button.Button);
                return;
            }

            // Inspection responses carry no message to answer; the whole response object is handed
            // to the worker.
            var inspection = response as Channel.BlackBox.Message.Response<IInspection>;
            if (!(inspection is null))
            {
                var worker = response.Worker;
                if (worker is null)
                {
                    return;
                }
                worker.Send(inspection);
                return;
            }

            Trace.TraceInformation("  Unknown response");
        }

        /// <summary>
        /// Throws InvalidOperationException if either stored worker reports started; a null worker
        /// counts as not started through the ?? false fallback.
        /// </summary>
        private void CheckAndCreateWorker(Action startAction)
        {
            lock (syncObject)
            {
                if ((singleTestWorker?.IsStarted ?? false) == true)
                    throw new InvalidOperationException("Creating and starting a new worker isn't allowed when a single test worker is already started.");
                if ((autosequenceWorker?.IsStarted ?? false) == true)
                    throw new InvalidOperationException("Creating and starting a new worker isn't allowed when an autosequence worker is already started.");
                // Runs the caller's creation code inside the lock, so the checks above and the
                // assignment of the worker field happen as one step.
                startAction();
            }
        }

        /// <summary>
        /// The sender is passed through as IBlackBoxWorker; a sender of another type gives a
        /// message with a null worker rather than being dropped.
        /// </summary>
        private void Worker_Transmit(object sender, System.EventArgs args)
            => Channel.BlackBox.Publish(new Channel.BlackBox.Message.Transmit(this, sender as IBlackBoxWorker));

        private void Worker_Error(object sender, BlackBoxErrorEventArgs args)
            => Channel.BlackBox.Publish(new Channel.BlackBox.Message.Error(args.ErrorNumber, args.Description, this, sender as IBlackBoxWorker));

        /// <summary>
        /// The payload tuple's three items are passed in order into the SingleTestStart message;
        /// events from a sender that is not an IBlackBoxWorker are ignored.
        /// </summary>
        private void Worker_TestStarted(object sender, BlackBoxEventArgs<(int, int, IciSingleTest)> e)
        {
            var worker = sender as IBlackBoxWorker;
            if (!(worker is null))
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.SingleTestStart(e.Payload.Item1, e.Payload.Item2, e.Payload.Item3, this, worker));
                return;
            }
        }

        private void Worker_TestEnded(object sender, BlackBoxEventArgs<(int, int, IciSingleTest)> e)
        {
            var worker = sender as IBlackBoxWorker;
            if (!(worker is null))
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.SingleTestEnd(e.Payload.Item1, e.Payload.Item2, e.Payload.Item3, this, worker));
                return;
            }
        }

        /// <summary>
        /// Maps each worker message type to its bus message; the checks run in order and a message
        /// of none of the four types publishes nothing.
        /// </summary>
        private void Worker_Message(object sender, BlackBoxMessageEventArgs args)
        {
            var worker = sender as IBlackBoxWorker;
            if (worker is null)
            {
                return;
            }

            var message = args.Message;
            var notification = message as BlackBoxNotificationMessage;
            if (!(notification is null))
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.Notification(notification, this, worker));
                return;
            }

            var question = message as BlackBoxAskMessage;
            if (!(question is null))
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.Question(question, this, worker));
                return;
            }

            var keyboard = message as BlackBoxKeyboardMessage;
            if (!(keyboard is null))
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.Keyboard(keyboard, this, worker));
                return;
            }

            var custom = message as BlackBoxCustomMessage;
            if (!(custom is null))
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.Custom(custom, this, worker));
                return;
            }
        }

        private void Worker_Commander(object sender, BlackBoxCommanderEventArgs e)
        {
            var worker = sender as IBlackBoxWorker;
            if (!(worker is null))
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.Commander(e.Key, this, worker));
                return;
            }
        }

        /// <summary>
        /// Requested and changed actions both end up as an AvailableActions message, so subscribers
        /// cannot tell which event produced it.
        /// </summary>
        private void Worker_RequestedActions(object sender, BlackBoxRequestedActionsEvent e)
        {
            var availableActions = new Channel.BlackBox.Message.AvailableActions(this, sender as IBlackBoxWorker);
            availableActions.Actions.AddRange(e.Actions);
            Channel.BlackBox.Publish(availableActions);
        }

        private void Worker_ActionsChanged(object sender, BlackBoxActionsChangedEventArgs e)
        {
            var availableActions = new Channel.BlackBox.Message.AvailableActions(this, sender as IBlackBoxWorker);
            availableActions.Actions.AddRange(e.AvailableActions);
            Channel.BlackBox.Publish(availableActions);
        }

        private void Worker_RequestedKeys(object sender, BlackBoxRequestedKeysEvent e)
        {
            var availableKeys = new Channel.BlackBox.Message.AvailableKeys(this, sender as IBlackBoxWorker);
            availableKeys.Keys.AddRange(e.Keys);
            Channel.BlackBox.Publish(availableKeys);
        }

        private void Worker_IconChanged(object sender, BlackBoxIconChangedEventArgs args)
        {
            // IconId arrives as text and must be an integer string; int.Parse throws
            // FormatException for anything else and OverflowException for values outside the int
            // range.
            var iconId = int.Parse(args.IconId);
            Channel.BlackBox.Publish(new Channel.BlackBox.Message.Icon(iconId, args.IsShowing, this, sender as IBlackBoxWorker));
        }

        private void Worker_MeasuringStatusChanged(object sender, BlackBoxMeasuringStatusChangedEventArgs e)
        {
            // StatusId is parsed the same way as IconId, so a non-numeric status id throws before
            // anything is published.
            var statusId = int.Parse(e.StatusId);
            Channel.BlackBox.Publish(new Channel.BlackBox.Message.MeasuringStatus(statusId, e.IsSwitchedOn, e.Value,
                this, sender as IBlackBoxWorker));
        }

        /// <summary>
        /// Starts a single test and returns a task that completes only when the worker raises
        /// Finished, not when worker.StartAsync returns.
        /// </summary>
        async Task<Ion.Sdk.Idi.SingleTest> IBlackBoxChannelTaskSource.StartAsync(Ion.Sdk.Idi.SingleTest test, Action onTimeoutAction, int timeout, bool sendIntermediateResults, bool touchTestEnabled, CancellationToken? cancellationToken)
        {
            // Only tests whose measurement is modifiable may be run; otherwise an
            // ArgumentException is thrown before any conversion or worker creation.
            if (!test.Measurement.IsModifiable) throw new ArgumentException(nameof(test.Measurement.IsModifiable));
            IBlackBoxResultWorker<IciSingleTest> worker = null;
            // The conversion is awaited before taking the lock, because an await cannot occur
            // inside a lock block.
            var iciTest = await test.ToObjectAsync<IciSingleTest>();
            CheckAndCreateWorker(() =>
            {
                // The configuration is this instance, so the two flags set here overwrite the
                // shared fields and remain in effect for any later run that does not set them.
                Channel.BlackBox.ISingleTestConfiguration configurator = this;
                configurator.SendIntermediateResults = sendIntermediateResults;
                configurator.TouchTestEnabled = touchTestEnabled;
                // Both the field and the local get the worker; the local lets the handlers below
                // keep referring to this run's worker after the field is cleared or replaced.
                singleTestWorker = worker = channel.StartSingleTest(iciTest, configurator);
            });
            var completionSource = new TaskCompletionSource<Ion.Sdk.Idi.SingleTest>();
            // All handlers are attached before worker.StartAsync is called, so Finished, which
            // completes completionSource, is already in place when the run begins.
            worker.Started += Worker_Transmit;
            worker.ErrorOccurred += Worker_Error;
            worker.MessageReceived += Worker_Message;
            worker.CommanderChanged += Worker_Commander;
            worker.ActionsRequested += Worker_RequestedActions;
            worker.KeysRequested += Worker_RequestedKeys;
            worker.IconChanged += Worker_IconChanged;
            worker.ActionsChanged += Worker_ActionsChanged;
            worker.MeasuringStatusChanged += Worker_MeasuringStatusChanged;
            worker.Finished += OnSingleTestFinished;
            // Touch-test results are always forwarded for a SingleTestChannel, while measurement
            // and graph-stream results are forwarded only when intermediate results were
            // requested.
            if (worker is SingleTestChannel channelWorker)
            {
                channelWorker.TouchTestReceived += OnTouchTestResult;
                if (sendIntermediateResults)
                {
                    channelWorker.MeasurementResultReceived += OnMeasurementResult;
                    channelWorker.GraphStreamResultReceived += OnGraphStream;
                }
            }
            // Example: a timeout of 0 or -5 becomes 10000, so the watcher below sleeps ten
            // seconds.
            if (timeout <= 0) timeout = this.receiveTimeout;
            // A thread-pool thread sleeps for the timeout and then calls onTimeoutAction only if
            // this run's worker is still the current one and still started; a finished or replaced
            // run therefore does not trigger it.
            if (!(onTimeoutAction is null)) ThreadPool.QueueUserWorkItem(new WaitCallback((doesntMatter) =>
            {
                Thread.Sleep(timeout);
                if (ReferenceEquals(worker, singleTestWorker) && worker.IsStarted) onTimeoutAction();
            }));
            // The task returned by worker.StartAsync is not awaited; the outcome is delivered
            // through the Finished event instead.
            worker.StartAsync(cancellationToken);

            return await completionSource.Task;

            // Local handlers capture this run's worker and test, so each call detaches exactly the
            // handlers it attached.
            void OnTouchTestResult(object sender, BlackBoxResultEventArgs<BlackBox.TouchTestMessage> args)
            {
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.TouchTest(args.Payload, this, worker));
                // When a touch test is required, StartTest and Break are additionally offered as
                // the available actions.
                if (args.Payload == BlackBox.TouchTestMessage.Required)
                {
                    Channel.BlackBox.Publish(new Channel.BlackBox.Message.AvailableActions(this, worker)
                    {
                        Actions = { BlackBox.Predefined.Actions.StartTest, BlackBox.Predefined.Actions.Break }
                    });
                }
            }

            // The when guard makes the switch handle only payloads that carry a result; payloads
            // with a null fourth item are ignored.
            async void OnMeasurementResult(object sender, BlackBoxResultEventArgs<(int, int, int, IciMeasurementResult)> args)
            {
                switch (args.Payload)
                {
                    case var payload when !(payload.Item4 is null):
                        // The result is created from the result id and the test's region and
                        // measurement, and the mapper then copies the transferred fields into it.
                        var idiResult = await Ion.Sdk.Idi.MeasurementResult.CreateAsync(payload.Item4.ResultId, test.Region, test.Measurement);
                        Ion.Sdk.Framework.Mapper.Map<Ion.Sdk.Idi.IdiContext>.From(payload.Item4).To(idiResult);
                        // The single-test path takes the base id from the test's measurement,
                        // whereas the auto-sequence handler takes it from the payload.
                        Channel.BlackBox.Publish(new Channel.BlackBox.Message.IntermediateResult(payload.Item1, payload.Item2, idiResult, test.Measurement.BaseId,
                            this, worker));
                        break;
                }
            }

            async void OnGraphStream(object sender, BlackBoxResultEventArgs<(int, int, int?, int, IciMeasurementGraphStream)> args)
            {
                switch (args.Payload)
                {
                    case var payload when !(payload.Item5 is null):
                        // A failed conversion is logged and no stream message is published for
                        // that payload; the run itself continues.
                        try
                        {
                            var graphStream = await Ion.Sdk.Idi.MeasurementGraphStream.FromAsync(payload.Item5, test.Region);
                            Channel.BlackBox.Publish(new Channel.BlackBox.Message.IntermediateResultStream(payload.Item1, payload.Item2, payload.Item3, payload.Item4, graphStream,
                                this, worker));
                        }
                        catch (Exception ex)
                        {
                            var logger = new Logger().ForContextMember(typeof(BlackBoxChannelTaskSource), nameof(IBlackBoxChannelTaskSource.StartAsync));
                            logger.Error(ex, $"Failed to create IDI.GraphStream from {nameof(payload.Item5)}");
                        }
                        break;
                }
            }

            async void OnSingleTestFinished(object sender, BlackBoxFinishedEventArgs<IciSingleTest> args)
            {
                // The finished worker is let go before the caller gets the result, so its next call finds no worker.
                if (ReferenceEquals(worker, singleTestWorker))
                    singleTestWorker = null;
                // Outcome precedence: cancellation first, then an exception, then a result; with
                // none of these the task completes with null.
                try
                {
                    if (args.WasCanceled)
                    {
                        completionSource.SetCanceled();
                    }
                    else if (!(args.Exception is null))
                    {
                        completionSource.SetException(args.Exception);
                    }
                    else if (!(args.Result is null))
                    {
                        // A fresh measurement is created from the result's measurement id and
                        // region and then filled from the transferred measurement before being
                        // wrapped in a new SingleTest.
                        var measurement = await Ion.Sdk.Idi.ValidMeasurement.CreateAsync(args.Result.Measurement.MeasurementId, test.Region);
                        await ((Ion.Sdk.Idi.IObjectInitializer<IciMeasurement>)measurement).FromAsync(args.Result.Measurement, test.Region);
                        completionSource.SetResult(new Ion.Sdk.Idi.SingleTest(measurement));
                    }
                    else
                    {
                        completionSource.SetResult(null);
                    }
                }
                finally
                {
                    // Detaching in finally runs whether completing the task succeeded or threw, so
                    // a finished worker keeps no references to this instance's handlers.
                    worker.Started -= Worker_Transmit;
                    worker.ErrorOccurred -= Worker_Error;
                    worker.MessageReceived -= Worker_Message;
                    worker.CommanderChanged -= Worker_Commander;
                    worker.ActionsRequested -= Worker_RequestedActions;
                    worker.KeysRequested -= Worker_RequestedKeys;
                    worker.IconChanged -= Worker_IconChanged;
                    worker.ActionsChanged -= Worker_ActionsChanged;
                    worker.MeasuringStatusChanged -= Worker_MeasuringStatusChanged;
                    worker.Finished -= OnSingleTestFinished;
                    // The three channel-specific handlers are removed even when the
                    // intermediate-result ones were never added.
                    if (worker is SingleTestChannel singleTestChannel)
                    {
                        singleTestChannel.TouchTestReceived -= OnTouchTestResult;
                        singleTestChannel.MeasurementResultReceived -= OnMeasurementResult;
                        singleTestChannel.GraphStreamResultReceived -= OnGraphStream;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the single-test flow for a named auto sequence; the returned task completes with
        /// the sequence's status when the worker raises Finished.
        /// </summary>
        Task<GeneralStatus> IBlackBoxChannelTaskSource.StartAutoSequenceAsync(string name, Ion.Sdk.Idi.Region region, bool saveToMemoryOrganizer, bool sendIntermediateResults,
            CancellationToken? cancellationToken) // Do not use async/await because that causes trouble with the tasks
        {
            IBlackBoxStepWorker<BlackBoxAutoSequenceResult<IciSingleTest>, IciSingleTest> worker = null;
            CheckAndCreateWorker(() =>
            {
                Channel.BlackBox.IAutoSequenceConfiguration configurator = this;
                // As for single tests, these flags are written onto this shared instance and
                // persist for later runs.
                configurator.SaveToMemoryOrganizer = saveToMemoryOrganizer;
                configurator.SendIntermediateResults = sendIntermediateResults;
                autosequenceWorker = worker = channel.StartAutoSequence(name, configurator);
            });
            var completionSource = new TaskCompletionSource<GeneralStatus>();
            worker.Started += Worker_Transmit;
            worker.ErrorOccurred += Worker_Error;
            worker.MessageReceived += Worker_Message;
            // Progressed is reported as a test start and Notified as a test end, both carrying the
            // step's two indices and the test.
            worker.Progressed += Worker_TestStarted;
            worker.Notified += Worker_TestEnded;
            worker.ActionsRequested += Worker_RequestedActions;
            worker.KeysRequested += Worker_RequestedKeys;
            worker.IconChanged += Worker_IconChanged;
            worker.ActionsChanged += Worker_ActionsChanged;
            worker.MeasuringStatusChanged += Worker_MeasuringStatusChanged;
            worker.ResultReceived += OnSingleTestResult;
            worker.Paused += OnPause;
            worker.StepEndDecided += OnStepEndDecision;
            worker.Finished += OnAutoSequenceFinished;
            if (worker is BlackBoxAutoSequenceWorker sequenceWorker)
            {
                if (sendIntermediateResults)
                {
                    sequenceWorker.MeasurementResultReceived += OnMeasurementResult;
                    sequenceWorker.GraphStreamReceived += OnGraphStream;
                }
                // Custom inspection requests are forwarded regardless of the intermediate-results
                // flag.
                sequenceWorker.CustomInspectionReceived += OnCustomInspection;
            }
            worker.StartAsync(cancellationToken);
            return completionSource.Task;

            async void OnMeasurementResult(object sender, BlackBoxResultEventArgs<(int, int, int, IciMeasurementResult)> args)
            {
                switch (args.Payload)
                {
                    case var payload when !(payload.Item4 is null):
                        // No measurement is known here, so null is passed and the base id comes
                        // from the payload's third item instead.
                        var instance = await Ion.Sdk.Idi.MeasurementResult.CreateAsync(payload.Item4.ResultId, region, null);
                        Ion.Sdk.Framework.Mapper.Map<Ion.Sdk.Idi.IdiContext>.From(payload.Item4).To(instance);
                        Channel.BlackBox.Publish(new Channel.BlackBox.Message.IntermediateResult(payload.Item1, payload.Item2, instance, payload.Item3, this, worker));
                        break;
                }
            }

            async void OnGraphStream(object sender, BlackBoxResultEventArgs<(int, int, int?, int, IciMeasurementGraphStream)> args)
            {
                switch (args.Payload)
                {
                    case var payload when !(payload.Item5 is null):
                        try
                        {
                            var graphStream = await Ion.Sdk.Idi.MeasurementGraphStream.FromAsync(payload.Item5, region);
                            Channel.BlackBox.Publish(new Channel.BlackBox.Message.IntermediateResultStream(payload.Item1, payload.Item2, payload.Item3, payload.Item4, graphStream,
                                this, worker));
                        }
                        catch (Exception ex)
                        {
                            var logger = new Logger().ForContextMember(typeof(BlackBoxChannelTaskSource), nameof(IBlackBoxChannelTaskSource.StartAutoSequenceAsync));
                            logger.Error(ex, $"Failed to create IDI.GraphStream from {nameof(payload.Item5)}");
                        }
                        break;
                }
            }

            // An empty inspection of the transferred data type is created and then filled from the
            // payload before being published as a request to perform it.
            async void OnCustomInspection(object sender, BlackBoxResultEventArgs<(int, int, IciCustomInspection)> args)
            {
                switch (args.Payload)
                {
                    case var payload when !(payload.Item3 is null):
                        var instance = await Ion.Sdk.Idi.EmptyCustomInspection.CreateAsync(payload.Item3.DataType);
                        Channel.BlackBox.Publish(new Channel.BlackBox.Message.PerformInspection(payload.Item1, payload.Item2, instance.From(payload.Item3), this, worker));
                        break;
                }
            }

            // Each completed step's test is rebuilt from its measurement id and region, then
            // filled from the transferred measurement, and published with the step's two indices.
            async void OnSingleTestResult(object sender, BlackBoxResultEventArgs<(int, int, IciSingleTest)> args)
            {
                switch (args.Payload)
                {
                    case var payload when !(payload.Item3 is null):
                        var measurement = await Ion.Sdk.Idi.ValidMeasurement.CreateAsync(payload.Item3.Measurement.MeasurementId, region);
                        // Unlike the single-test path, the region is passed only to CreateAsync
                        // and not to FromAsync.
                        await ((Ion.Sdk.Idi.IObjectInitializer<IciMeasurement>)measurement).FromAsync(payload.Item3.Measurement);
                        var singleTest = new Ion.Sdk.Idi.SingleTest(measurement);
                        Channel.BlackBox.Publish(new Channel.BlackBox.Message.AutoSequenceResult(payload.Item1, payload.Item2, singleTest, this, worker));
                        break;
                }
            }

            void OnPause(object sender, BlackBoxPauseEventArgs args) =>
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.AutoSequencePause(args.Pause, this, worker));

            void OnStepEndDecision(object sender, BlackBoxStepEndDecisionEventArgs args) =>
                Channel.BlackBox.Publish(new Channel.BlackBox.Message.AutoSequenceStepEndDecision(this, worker));

            void OnAutoSequenceFinished(object sender, BlackBoxFinishedEventArgs<BlackBoxAutoSequenceResult<IciSingleTest>> args)
            {
                // As for a single test: the worker is let go before the caller gets the status.
                var current = ReferenceEquals(worker, autosequenceWorker);
                // current is kept for the finally block, where it decides whether the handlers
                // specific to an auto-sequence worker are detached.
                if (current)
                    autosequenceWorker = null;
                try
                {
                    // Cancellation takes precedence; otherwise a missing exception means success
                    // and the status is read from args.Result.
                    switch (args.WasCanceled)
                    {
                        case true:
                            completionSource.SetCanceled();
                            break;
                        default:
                            switch (args.Exception is null)
                            {
                                case true:
                                    completionSource.SetResult(args.Result.Status);
                                    break;
                                default:
                                    completionSource.SetException(args.Exception);
                                    break;
                            }
                            break;
                    }
                }
                finally
                {
                    worker.Started -= Worker_Transmit;
                    worker.ErrorOccurred -= Worker_Error;
                    worker.Progressed -= Worker_TestStarted;
                    worker.Notified -= Worker_TestEnded;
                    worker.MessageReceived -= Worker_Message;
                    worker.ActionsRequested -= Worker_RequestedActions;
                    worker.KeysRequested -= Worker_RequestedKeys;
                    worker.ResultReceived -= OnSingleTestResult;
                    worker.Paused -= OnPause;
                    worker.StepEndDecided -= OnStepEndDecision;
                    worker.Finished -= OnAutoSequenceFinished;
                    worker.IconChanged -= Worker_IconChanged;
                    worker.ActionsChanged -= Worker_ActionsChanged;
                    worker.MeasuringStatusChanged -= Worker_MeasuringStatusChanged;
                    // The intermediate-result and custom-inspection handlers are detached only
                    // when this worker was still the current one.
                    if (current)
                    {
                        if (worker is BlackBoxAutoSequenceWorker finishedWorker)
                        {
                            if (sendIntermediateResults)
                            {
                                finishedWorker.MeasurementResultReceived -= OnMeasurementResult;
                                finishedWorker.GraphStreamReceived -= OnGraphStream;
                            }
                            finishedWorker.CustomInspectionReceived -= OnCustomInspection;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the wake-up to whichever workers exist; only with no worker at all is the black
        /// box asked directly over the channel's connection.
        /// </summary>
        async Task IBlackBoxChannelTaskSource.WakeUpAsync()
        {
            singleTestWorker?.WakeUp();
            autosequenceWorker?.WakeUp();
            if (!(singleTestWorker is null && autosequenceWorker is null))
            {
                return;
            }
            if (!(channel is Ion.Sdk.Ici.Communication.IConnectedChannel connectedChannel))
            {
                return;
            }
            var connection = connectedChannel.GetIppConnection();
            // The command is sent only if the status query reports true, meaning the box is
            // waiting for a wake-up.
            var isWaitingForWakeupReceivedResponse = await BlackBox.BlackBoxService.QueryStatusAsync(connection);
            if (isWaitingForWakeupReceivedResponse)
            {
                BlackBox.BlackBoxService.SendCommand(connection, new BlackBoxCommand.WakeUp());
            }
        }

        /// <summary>
        /// Resets the black box only when neither worker field is set and the channel is connected;
        /// otherwise the call does nothing.
        /// </summary>
        async Task IBlackBoxChannelTaskSource.ResetAsync()
        {
            if (!(singleTestWorker is null && autosequenceWorker is null))
            {
                return;
            }
            if (!(channel is Ion.Sdk.Ici.Communication.IConnectedChannel connectedChannel))
            {
                return;
            }
            var connection = connectedChannel.GetIppConnection();
            await BlackBox.BlackBoxService.ResetBlackBoxAsync(connection, true);
        }

        /// <summary>
        /// These forwarding methods reach both workers when both fields are set, and do nothing
        /// when neither is.
        /// </summary>
        void IBlackBoxChannelTaskSource.SendKey(string key)
        {
            singleTestWorker?.SendKey(key);
            autosequenceWorker?.SendKey(key);
        }

        void IBlackBoxChannelTaskSource.ExecuteAction(string action)
        {
            singleTestWorker?.ExecuteAction(action);
            autosequenceWorker?.ExecuteAction(action);
        }

        void IBlackBoxChannelTaskSource.RequestAvailableKeys()
        {
            singleTestWorker?.RequestAvailableKeys();
            autosequenceWorker?.RequestAvailableKeys();
        }

        void IBlackBoxChannelTaskSource.RequestAvailableActions()
        {
            singleTestWorker?.RequestAvailableActions();
            autosequenceWorker?.RequestAvailableActions();
        }

        /// <summary>
        /// True while either stored worker reports started; a finished run clears its field, so it
        /// reads false afterwards.
        /// </summary>
        internal bool IsStarted => (singleTestWorker?.IsStarted ?? false) || (autosequenceWorker?.IsStarted ?? false);

        /// <summary>
        /// Setting null stores an empty string, so these getters never return null.
        /// </summary>
        string Channel.BlackBox.IConfiguration.BlackBoxPassword { get => blackBoxPassword; set => blackBoxPassword = value ?? string.Empty; }
        string Channel.BlackBox.IConfiguration.HighVoltagePassword { get => highVoltagePassword; set => highVoltagePassword = value ?? string.Empty; }
        string Channel.BlackBox.ISingleTestConfiguration.ConfiguratorLocation { get => configuratorLocation; set => configuratorLocation = value ?? string.Empty; }
        bool Channel.BlackBox.IConfiguration.SendIntermediateResults { get; set; }
        bool Channel.BlackBox.IConfiguration.SendMeasuringStatuses { get; set; }
        bool Channel.BlackBox.IConfiguration.SendMeasuringIcons { get; set; }
        bool Channel.BlackBox.IConfiguration.SendActions { get; set; }
        bool Channel.BlackBox.IConfiguration.TouchTestEnabled { get; set; }
        bool Channel.BlackBox.IAutoSequenceConfiguration.SaveToMemoryOrganizer { get; set; }
        bool Channel.BlackBox.IAutoSequenceConfiguration.SendStepInfo { get; set; }
        /// <summary>
        /// Releases the bus subscription first, so no response is routed to this instance after its
        /// channel is closed.
        /// </summary>
        public void Dispose()
        {
            subscriptions.ForEach(subscription => subscription.Dispose());
            channel.Close();
        }
    }
}
