/*
 * Runs a session with an instrument's black-box mode over an IPP connection, either blocking on
 * the caller's thread (Start) or on a thread pool thread that reports through Finished
 * (StartAsync). A run optionally takes the instrument channel's locker, enables and resets
 * black-box mode, subscribes to incoming packages and then loops on cancel, receive and send
 * signals. Packages are parsed into commands on the connection's event thread and queued; the loop
 * resolves them into responses and either raises events or passes them to the derived class.
 * Public request methods only queue commands for the loop to send, so they throw outside a run.
 * The loop returns only once StayInBlackBoxLoop is false, which this class never sets, so a
 * derived class ends a run by clearing it after setting BlackBoxLoopResult.
 */
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using Ion.Sdk.Shared;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ion.Sdk.Ici
{
    internal abstract class BlackBoxWorkerBase<T> : IBlackBoxSingleTestWorker<T>, IBlackBoxWorker
    {
        /// <summary>
        /// Changed only through SetIsStarted, which acts as a test-and-set so two concurrent starts
        /// cannot both proceed.
        /// </summary>
        bool _isStarted = false;
        /// <summary>
        /// Guards the three flags; SendCommand and SetIsStarted also hold it, so an enqueue and the
        /// queue clear at start never interleave.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// Set when a run ends by cancellation, through the token or Cancel; reset at each start.
        /// </summary>
        bool _wasCanceled = false;

        /// <summary>
        /// Lets Cancel ignore repeated calls within one run; reset at each start.
        /// </summary>
        bool _wasCancelRequested = false;

        /// <summary>
        /// Only StartAsync supplies a token; Start clears it, so a synchronous run can be stopped
        /// only through Cancel.
        /// </summary>
        private CancellationToken? cancellationToken = null;

        /// <summary>
        /// Signaled by Cancel; the loop sees it after a wake-up and throws the cancellation
        /// exception. Reset at each start.
        /// </summary>
        protected ManualResetEvent CancelResetEvent = new ManualResetEvent(false);

        /// <summary>
        /// Signaled by the package handler after each command it queues.
        /// </summary>
        protected ManualResetEvent ReceiveResetEvent = new ManualResetEvent(false);

        /// <summary>
        /// Signaled by SendCommand after each enqueue; the loop resets it and then drains
        /// SendQueue.
        /// </summary>
        protected ManualResetEvent SendResetEvent = new ManualResetEvent(false);

        /// <summary>
        /// Filled from any thread by SendCommand, emptied only on the loop thread, cleared at every
        /// start.
        /// </summary>
        protected ConcurrentQueue<BlackBoxCommand> SendQueue = new ConcurrentQueue<BlackBoxCommand>();

        /// <summary>
        /// Filled by OnNewIppPackage on the connection's event thread, drained by the loop.
        /// </summary>
        protected ConcurrentQueue<BlackBoxCommand> ReceiveQueue = new ConcurrentQueue<BlackBoxCommand>();

        /// <summary>
        /// Raised for every package received with an Ok result, before parsing, so also for
        /// packages that yield no command.
        /// </summary>
        public event EventHandler Transmit;

        public event EventHandler<BlackBoxRequestedKeysEvent> RequestedKeys;

        public event EventHandler<BlackBoxRequestedActionsEvent> RequestedActions;

        public event EventHandler<BlackBoxErrorEventArgs> Error;

        public event EventHandler<BlackBoxMessageEventArgs> Message;

        public event EventHandler<BlackBoxCommanderEventArgs> Commander;

        /// <summary>
        /// Raised only by StartAsync, after IsStarted is cleared; Start returns the result or
        /// throws instead.
        /// </summary>
        public event EventHandler<BlackBoxFinishedEventArgs<T>> Finished;

        public event EventHandler<BlackBoxIconChangedEventArgs> IconChanged;

        public event EventHandler<BlackBoxMeasuringStatusChangedEventArgs> MeasuringStatusChanged;

        public event EventHandler<BlackBoxActionsChangedEventArgs> ActionsChanged;

        public bool IsStarted
        {
            get
            {
                lock (_locker)
                    return _isStarted;
            }
        }

        public bool WasCanceled
        {
            get
            {
                lock (_locker)
                    return _wasCanceled;
            }
            protected set
            {
                lock (_locker)
                    _wasCanceled = value;
            }
        }

        /// <summary>
        /// Queried from the instrument on the first run only and reused for every later run of this
        /// worker.
        /// </summary>
        protected VersionInfo BlackBoxProtocolVersion { get; private set; }

        protected BlackBoxWorkerBase(IppConnection ippConnection, InstrumentChannel instrumentChannel, Channel.BlackBox.IConfiguration configuration)
        {
            IppConnection = ippConnection;
            InstrumentChannel = instrumentChannel;
            Configuration = configuration;
        }

        protected Channel.BlackBox.IConfiguration Configuration { get; private set; }

        protected IppConnection IppConnection { get; }

        protected InstrumentChannel InstrumentChannel { get; }

        protected bool WasCancelRequested
        {
            get
            {
                lock (_locker)
                    return _wasCancelRequested;
            }
            set
            {
                lock (_locker)
                    _wasCancelRequested = value;
            }
        }

        /// <summary>
        /// Only signals the loop, which notices on its next wake-up and throws
        /// BlackBoxOperationCanceledException. Throws WorkerNotInProgressException when no run is
        /// active.
        /// </summary>
        public void Cancel()
        {
            if (!IsStarted)
                throw new WorkerNotInProgressException();
            if (WasCancelRequested)
                return;
            WasCancelRequested = true;
            CancelResetEvent.Set();
        }

        /// <summary>
        /// Blocks until the loop ends; cancellation and errors propagate as exceptions. IsStarted
        /// is cleared in finally, so the worker can be started again even after a failure.
        /// </summary>
        public T Start()
        {
            if(!SetIsStarted(true))
                throw new WorkerAlreadyInProgressException();
            WasCancelRequested = false;
            WasCanceled = false;
            this.cancellationToken = null;
            try
            {
                return LockChannelIfNecesseryAndRunBlackBoxLoop();
            }
            finally
            {
                SetIsStarted(false);
            }
        }
        /// <summary>
        /// The start flag is set on the calling thread, so a second start throws at once rather
        /// than on the pool thread. Exceptions are not rethrown but passed in the Finished args,
        /// where the result stays default(T) if the loop did not return.
        /// </summary>
        public void StartAsync(CancellationToken? cancellationToken = null)
        {
            if(!SetIsStarted(true))
                throw new WorkerAlreadyInProgressException();
            this.cancellationToken = cancellationToken;
            WasCancelRequested = false;
            WasCanceled = false;
            ThreadPool.QueueUserWorkItem(state =>
            {
                Exception ex = null;
                T result = default;
                try
                {
                    result = LockChannelIfNecesseryAndRunBlackBoxLoop();
                }
                catch(BlackBoxOperationCanceledException)
                {
                    // A canceled run reaches Finished with no exception and WasCanceled true.
                    WasCanceled = true;
                }
                catch(BlackBoxOperationErrorException mtex) when (mtex.Error == 15)
                {
                    ex = mtex;
                }
                catch(Exception exc)
                {
                    ex = exc;
                }
                finally
                {
                    // IsStarted is cleared before Finished is raised, so a Finished handler may
                    // start the worker again.
                    SetIsStarted(false);
                }
                OnFinished(new BlackBoxFinishedEventArgs<T>(result, ex, WasCanceled));
            });

        }

        /// <summary>
        /// Returns false, changing nothing, when the flag already holds the requested value. Only a
        /// real false-to-true change clears SendQueue and resets the cancel and send signals, so
        /// leftovers from the previous run cannot fire. Example: two threads call Start; the first
        /// flips false to true and gets true, the second sees true equal to true, gets false and
        /// throws WorkerAlreadyInProgressException.
        /// </summary>
        private bool SetIsStarted(bool value)
        {
            bool valueSet = true;
            lock (_locker)
            {
                if(_isStarted == value)
                    valueSet = false;
                else if(value)
                {
                    SendQueue.Clear();
                    CancelResetEvent.Reset();
                    SendResetEvent.Reset();
                }
                _isStarted = value;
            }
            return valueSet;
        }

        /// <summary>
        /// Like the other On* helpers, invokes handlers synchronously on the calling thread, which
        /// for events raised by the loop is the thread running the session.
        /// </summary>
        protected void OnFinished(BlackBoxFinishedEventArgs<T> e)
        {
            Finished?.Invoke(this, e);
        }

        protected void OnMessage(BlackBoxMessageEventArgs e)
        {
            Message?.Invoke(this, e);
        }

        protected void OnCommander(BlackBoxCommanderEventArgs e)
        {
            Commander?.Invoke(this, e);
        }

        protected void OnError(BlackBoxErrorEventArgs e)
        {
            Error?.Invoke(this, e);
        }

        protected void OnRequestedKeys(BlackBoxRequestedKeysEvent e)
        {
            RequestedKeys?.Invoke(this, e);
        }

        protected void OnRequestedActions(BlackBoxRequestedActionsEvent e)
        {
            RequestedActions?.Invoke(this, e);
        }

        protected void OnIconChanged(BlackBoxIconChangedEventArgs e)
        {
            IconChanged?.Invoke(this, e);
        }

        protected void OnMeasuringStatusChanged(BlackBoxMeasuringStatusChangedEventArgs e)
        {
            MeasuringStatusChanged?.Invoke(this, e);
        }

        protected void OnActionsChanged(BlackBoxActionsChangedEventArgs e)
        {
            ActionsChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Set true before BlackBoxLoopStart on each run; tested only at the top of each loop pass.
        /// </summary>
        protected bool StayInBlackBoxLoop { get; set; }

        /// <summary>
        /// Only read in this class: while it is false, an Error response aborts the run instead of
        /// only raising Error.
        /// </summary>
        protected bool IsBlackBoxLoopStarted { get; set; }

        /// <summary>
        /// Reset to default at each run and returned when the loop exits normally.
        /// </summary>
        protected T BlackBoxLoopResult { get; set; }

        /// <summary>
        /// Called once per run on the session thread, after the package handler is subscribed and
        /// before the first wait, so commands it queues go out in the first loop pass.
        /// </summary>
        protected abstract void BlackBoxLoopStart();

        /// <summary>
        /// Drains every available package per event; packages whose receive result is not Ok are
        /// skipped, and text for which Parse returns null is dropped after Transmit has fired.
        /// </summary>
        protected virtual void OnNewIppPackage(object sender, EventArgs e)
        {
            while (IppConnection.ArePackagesAvailable)
            {
                if (IppConnection.ReceivePackage(out IIppPackage package) == IppConnection.ReceiveResult.Ok)
                {
                    Transmit?.Invoke(this, EventArgs.Empty);
                    string text = IppPackageHelper.ConvertByteListToText(package.GetContent()).Trim();
                    BlackBoxCommand command = BlackBoxCommand.Parse(text);
                    if (command != null)
                    {
                        ReceiveQueue.Enqueue(command);
                        ReceiveResetEvent.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Runs that share an InstrumentChannel are serialized through its Locker, which is
        /// released in finally even when the session throws; without a channel the session runs
        /// with no such guard.
        /// </summary>
        private T LockChannelIfNecesseryAndRunBlackBoxLoop()
        {
            if(InstrumentChannel != null)
            {
                InstrumentChannel.Locker.Wait();
                try
                {
                    return DoLockChannelIfNecesseryAndRunBlackBoxLoop();
                }
                finally
                {
                    InstrumentChannel.Locker.Release();
                }
            }
            else
            {
                return DoLockChannelIfNecesseryAndRunBlackBoxLoop();
            }
        }

        /// <summary>
        /// The handler is always unsubscribed in finally, and black-box mode is switched off if the
        /// status query still reports it on, except after BlackBoxOperationErrorException with
        /// error code 15, which leaves the instrument as it is.
        /// </summary>
        private T DoLockChannelIfNecesseryAndRunBlackBoxLoop()
        {
            bool closeBlackBox = true;
            try
            {
                // Commands left from a previous session are discarded when the worker is marked
                // started, and the stale receive signal is cleared so the first wait really blocks.
                ReceiveResetEvent.Reset();
                if(BlackBoxProtocolVersion == null)
                    BlackBoxProtocolVersion = GetProtocolVersion(IppConnection);
                // A false status leads to enabling with the stored configuration and protocol
                // version.
                if(!BlackBox.BlackBoxService.QueryStatusAsync(IppConnection).GetAwaiter().GetResult())
                {
                    BlackBox.BlackBoxService.EnableBlackBox(IppConnection, true, Configuration, BlackBoxProtocolVersion);
                }
                BlackBox.BlackBoxService.ResetBlackBoxAsync(IppConnection, false).GetAwaiter().GetResult();
                // Subscribed only after the reset, so packages whose events fire during setup do
                // not reach this handler.
                IppConnection.NewIppPackage += OnNewIppPackage;
                return RunBlackBoxLoop();
            }
            catch(BlackBoxOperationErrorException mtex) when (mtex.Error == 15)
            {
                closeBlackBox = false;
                throw;
            }
            finally
            {
                // Unsubscribing first stops further commands from being queued while black-box
                // mode is switched off.
                IppConnection.NewIppPackage -= OnNewIppPackage;
                if(closeBlackBox && BlackBox.BlackBoxService.QueryStatusAsync(IppConnection).GetAwaiter().GetResult())
                {
                    BlackBox.BlackBoxService.EnableBlackBox(IppConnection, false, Configuration, BlackBoxProtocolVersion);
                }

            }
        }


        /// <summary>
        /// Each pass blocks on WaitAny until the cancel, receive or send signal or the token fires,
        /// then handles them in a fixed order: token, Cancel, received commands, queued sends.
        /// Several can be handled in one pass, but cancellation wins because it throws before
        /// either queue is drained.
        /// </summary>
        private T RunBlackBoxLoop()
        {
            // CancellationToken.None's wait handle never signals, so without a token only the
            // three events wake the loop.
            CancellationToken token = cancellationToken ?? CancellationToken.None;
            StayInBlackBoxLoop = true;
            BlackBoxLoopResult = default;
            BlackBoxLoopStart();
            while(StayInBlackBoxLoop)
            {
                // Also checked before waiting, so a token that is already canceled ends the run
                // without blocking.
                if(token.IsCancellationRequested)
                {
                    WasCanceled = true;
                    throw new BlackBoxOperationCanceledException();
                }
                WaitHandle.WaitAny(new[]
                {
                    CancelResetEvent,
                    ReceiveResetEvent,
                    SendResetEvent,
                    token.WaitHandle
                });
                if(token.IsCancellationRequested)
                {
                    WasCanceled = true;
                    throw new BlackBoxOperationCanceledException();
                }
                if(CancelResetEvent.WaitOne(0))
                {
                    CancelResetEvent.Reset();
                    WasCanceled = true;
                    throw new BlackBoxOperationCanceledException();
                }
                // Resetting before the drain means a command queued during the drain sets the
                // signal again and is handled in the next pass instead of being missed.
                if(ReceiveResetEvent.WaitOne(0))
                {
                    ReceiveResetEvent.Reset();
                    // A failed TryDequeue only repeats the count test.
                    while(ReceiveQueue.Count > 0)
                    {
                        if(ReceiveQueue.TryDequeue(out BlackBoxCommand blackBoxCommand))
                        {
                            BlackBoxResponse response = BlackBoxResponse.Resolve(blackBoxCommand);
                            switch(response)
                            {
                                // Key and action help payload items are trimmed before the event
                                // is raised.
                                case BlackBoxResponse.Help.Key r:
                                    {
                                        OnRequestedKeys(new BlackBoxRequestedKeysEvent(r.Payload.Select(item => item.Trim())));
                                        break;
                                    }
                                case BlackBoxResponse.Help.Action r:
                                    {
                                        OnRequestedActions(new BlackBoxRequestedActionsEvent(r.Payload.Select(item => item.Trim())));
                                        break;
                                    }
                                case BlackBoxResponse.Message r:
                                    {
                                        OnMessage(new BlackBoxMessageEventArgs(r.Payload));
                                        break;
                                    }
                                case BlackBoxResponse.Commander r:
                                    {
                                        OnCommander(new BlackBoxCommanderEventArgs(r.Key));
                                        break;
                                    }
                                // Error handlers run first; then, while IsBlackBoxLoopStarted is
                                // false, the run aborts with the error's payload and comment.
                                case BlackBoxResponse.Error r:
                                    {
                                        OnError(new BlackBoxErrorEventArgs(r.Payload, r.Comment));
                                        if(!IsBlackBoxLoopStarted)
                                            throw new BlackBoxOperationErrorException("Could not start the operation.", r.Payload, r.Comment);
                                        break;
                                    }
                                // Every response not matched above goes to the derived class; a
                                // null from Resolve matches no type pattern and lands here too.
                                default:
                                    {
                                        HandleBlackBoxResponse(response);
                                        break;
                                    }
                            }
                        }
                    }
                }
                // Handled after received commands, so a reply queued by an event handler during
                // the receive drain goes out in the same pass.
                if(SendResetEvent.WaitOne(0))
                {
                    SendResetEvent.Reset();
                    while(SendQueue.Count > 0)
                    {
                        if(SendQueue.TryDequeue(out BlackBoxCommand blackBoxCommand))
                        {
                            BlackBox.BlackBoxService.SendCommand(IppConnection, blackBoxCommand);
                        }
                    }
                }
            }
            // Reached only when StayInBlackBoxLoop is false at the top of a pass.
            return BlackBoxLoopResult;
        }

        protected abstract void HandleBlackBoxResponse(BlackBoxResponse response);

        /// <summary>
        /// Reads instrument info synchronously, never canceling and ignoring progress, and takes
        /// the first property whose key matches the known protocol-version name; when there is
        /// none, "0.0.0" is parsed.
        /// </summary>
        private VersionInfo GetProtocolVersion(IppConnection connection)
        {
            IInstrumentInfo instrumentInfo = Communication.Ipp.IppTools.GetInstrumentInfo(connection, () => false, progress =>
            {
            }).Value;
            return VersionInfo.Parse(
                instrumentInfo.GetAllProperties()
                    .Where(property => property.Key == InstrumentInfo.KnownIds.GetName(InstrumentInfo.KnownIds.BlackBoxProtocolVersion))
                    .Select(property => property.Value)
                    .FirstOrDefault() ?? "0.0.0");
        }

        /// <summary>
        /// These request methods only queue a command; outside a run they throw
        /// BlackBoxWorkerNotStartedException.
        /// </summary>
        public void WakeUp() => SendCommand(new BlackBoxCommand.WakeUp());

        public void RequestAvailableActions() => SendCommand(new BlackBoxCommand.Help("ACTION"));

        public void ExecuteAction(string actionName) => SendCommand(new BlackBoxCommand.Action(actionName));

        public void RequestAvailableKeys() => SendCommand(new BlackBoxCommand.Help("KEY"));

        public void SendKey(string keyName) => SendCommand(new BlackBoxCommand.Key(keyName));

        /// <summary>
        /// The IsStarted check and the enqueue happen under one lock (re-entered by IsStarted), so
        /// no command can be queued once the run is marked stopped.
        /// </summary>
        private void SendCommand(BlackBoxCommand command)
        {
            lock(_locker)
            {
                if(!IsStarted)
                    throw new BlackBoxWorkerNotStartedException();
                SendQueue.Enqueue(command);
                SendResetEvent.Set();
            }
        }

        /// <summary>
        /// Only keyboard messages take text; any other message throws before anything is queued.
        /// </summary>
        public void ReplyToMessage(BlackBoxMessage message, string text)
        {
            if (!(message is BlackBoxKeyboardMessage blackBoxKeyboardMessage))
                throw new BlackBoxOperationErrorException("This blackbox message cannot be replied with a text!");
            SendCommand(new BlackBoxCommand.Message(message.Id, "TEXT", text));
        }

        /// <summary>
        /// Notification, ask and custom messages take a button, which is sent as its enum member
        /// name.
        /// </summary>
        public void ReplyToMessage(BlackBoxMessage message, BlackBoxMessageButtons button)
        {
            if (!((message is BlackBoxNotificationMessage blackBoxNotificationMessage) || (message is BlackBoxAskMessage blackBoxAskMessage) || (message is BlackBoxCustomMessage blackBoxCustomMessage)))
                throw new BlackBoxOperationErrorException("This blackbox message cannot be replied with a button.");
            SendCommand(new BlackBoxCommand.Message(message.Id, "BUTTON", Enum.GetName(typeof(BlackBoxMessageButtons), button)));
        }

        /// <summary>
        /// The full list is built before anything is queued: a checkbox per descendant, then the
        /// general status, then the stop-test action. Example: children A (with child A1) and B
        /// give CheckBox(A), CheckBox(A1), CheckBox(B), GeneralStatus, Action(StopTest). The root
        /// gets no checkbox.
        /// </summary>
        public void Send(Channel.BlackBox.Message.Response<IInspection> response)
        {
            if(!(response.GetRequest() is Channel.BlackBox.Message.PerformInspection))
                throw new BlackBoxOperationErrorException("Send(): Invalid request response pair.");
            List<BlackBoxCommand> commands = GenerateCheckBoxCommands(response.Payload).ToList();
            commands.Add(new BlackBoxCommand.Inspection.GeneralStatus(response.Payload));
            commands.Add(new BlackBoxCommand.Action(BlackBox.Predefined.Actions.StopTest));
            foreach(var command in commands)
            {
                SendCommand(command);
            }
        }

        /// <summary>
        /// Depth-first pre-order over descendants, with one nested iterator per tree level.
        /// </summary>
        private static IEnumerable<BlackBoxCommand> GenerateCheckBoxCommands(IInspection inspection)
        {
            foreach(var child in inspection.Children)
            {
                yield return new BlackBoxCommand.Inspection.CheckBox(child);
                foreach(var command in GenerateCheckBoxCommands(child))
                    yield return command;
            }
        }
    }
}
