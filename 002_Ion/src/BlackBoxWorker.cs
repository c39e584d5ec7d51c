#define TRACE

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using static Ion.Sdk.Ici.Channel.BlackBox.Message;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

// ReSharper disable once InconsistentNaming
/// <summary>
///   A communication channel interconnecting a running black box with the commander.
/// </summary>
/// <typeparam name="T">The type of the black box results.</typeparam>
/// <threadsafety static="true" instance="true" />
internal abstract partial class BlackBoxWorker<T> : IBlackBoxResultWorker<T>, IBlackBoxWorker
{
  /// <summary>
  ///   Gets or sets a value indicating whether a cancellation of the worker was requested.
  /// </summary>
  /// <value>A value indicating whether a cancellation of the worker was requested.</value>
  /// <threadsafety static="true" instance="true" />
  protected bool Notified
  {
    get
    {
      lock (Locker)
      {
        return m_cancelled;
      }
    }
    set
    {
      lock (Locker)
      {
        m_cancelled = value;
      }
    }
  }

  /// <summary>
  ///   Gets or sets the result of the black box, once available.
  /// </summary>
  /// <value>The result of the black box, once available.</value>
  /// <threadsafety static="true" instance="true" />
  protected T Result { get; set; }

  /// <summary>
  ///   Gets or sets a value indicating whether the communication loop keeps running.
  /// </summary>
  protected bool IsRunning { get; set; }

  /// <summary>
  ///   Gets or sets the flag checked when the black box signals an error.
  /// </summary>
  protected bool ThrowOnError { get; set; }

  /// <summary>
  ///   Occurs when the communication with the black box is started.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler Started
  {
    add
    {
      EventHandler handler;
      EventHandler compareHandler = m_started;
      do
      {
        handler = compareHandler;
        EventHandler newHandler = (EventHandler)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_started, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler handler;
      EventHandler compareHandler = m_started;
      do
      {
        handler = compareHandler;
        EventHandler newHandler = (EventHandler)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_started, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the black box has requested the current key set.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxRequestedKeysEvent> KeysRequested
  {
    add
    {
      EventHandler<BlackBoxRequestedKeysEvent> handler;
      EventHandler<BlackBoxRequestedKeysEvent> compareHandler = m_keysRequested;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxRequestedKeysEvent> newHandler = (EventHandler<BlackBoxRequestedKeysEvent>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_keysRequested, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxRequestedKeysEvent> handler;
      EventHandler<BlackBoxRequestedKeysEvent> compareHandler = m_keysRequested;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxRequestedKeysEvent> newHandler = (EventHandler<BlackBoxRequestedKeysEvent>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_keysRequested, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the black box has requested the current action set.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxRequestedActionsEvent> ActionsRequested
  {
    add
    {
      EventHandler<BlackBoxRequestedActionsEvent> handler;
      EventHandler<BlackBoxRequestedActionsEvent> compareHandler = m_actionsRequested;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxRequestedActionsEvent> newHandler = (EventHandler<BlackBoxRequestedActionsEvent>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_actionsRequested, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxRequestedActionsEvent> handler;
      EventHandler<BlackBoxRequestedActionsEvent> compareHandler = m_actionsRequested;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxRequestedActionsEvent> newHandler = (EventHandler<BlackBoxRequestedActionsEvent>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_actionsRequested, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the black box has signaled an error.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxErrorEventArgs> ErrorOccurred
  {
    add
    {
      EventHandler<BlackBoxErrorEventArgs> handler;
      EventHandler<BlackBoxErrorEventArgs> compareHandler = m_errorSignaled;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxErrorEventArgs> newHandler = (EventHandler<BlackBoxErrorEventArgs>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_errorSignaled, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxErrorEventArgs> handler;
      EventHandler<BlackBoxErrorEventArgs> compareHandler = m_errorSignaled;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxErrorEventArgs> newHandler = (EventHandler<BlackBoxErrorEventArgs>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref m_errorSignaled, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the black box has signaled a message.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxMessageEventArgs> MessageReceived
  {
    add
    {
      EventHandler<BlackBoxMessageEventArgs> handler;
      EventHandler<BlackBoxMessageEventArgs> compareHandler = this.m_messageSignaled;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxMessageEventArgs> newHandler = (EventHandler<BlackBoxMessageEventArgs>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_messageSignaled, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxMessageEventArgs> handler;
      EventHandler<BlackBoxMessageEventArgs> compareHandler = this.m_messageSignaled;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxMessageEventArgs> newHandler = (EventHandler<BlackBoxMessageEventArgs>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_messageSignaled, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the black box has signaled the commander information.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxCommanderEventArgs> CommanderChanged
  {
    add
    {
      EventHandler<BlackBoxCommanderEventArgs> handler;
      EventHandler<BlackBoxCommanderEventArgs> compareHandler = this.m_commanderInformationSignaled;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxCommanderEventArgs> newHandler = (EventHandler<BlackBoxCommanderEventArgs>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_commanderInformationSignaled, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxCommanderEventArgs> handler;
      EventHandler<BlackBoxCommanderEventArgs> compareHandler = this.m_commanderInformationSignaled;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxCommanderEventArgs> newHandler = (EventHandler<BlackBoxCommanderEventArgs>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_commanderInformationSignaled, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the black box has finished.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxFinishedEventArgs<T>> Finished
  {
    add
    {
      EventHandler<BlackBoxFinishedEventArgs<T>> handler;
      EventHandler<BlackBoxFinishedEventArgs<T>> compareHandler = this.m_finished;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxFinishedEventArgs<T>> newHandler = (EventHandler<BlackBoxFinishedEventArgs<T>>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_finished, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxFinishedEventArgs<T>> handler;
      EventHandler<BlackBoxFinishedEventArgs<T>> compareHandler = this.m_finished;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxFinishedEventArgs<T>> newHandler = (EventHandler<BlackBoxFinishedEventArgs<T>>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_finished, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the icon of the black box has changed.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxIconChangedEventArgs> IconChanged
  {
    add
    {
      EventHandler<BlackBoxIconChangedEventArgs> handler;
      EventHandler<BlackBoxIconChangedEventArgs> compareHandler = this.m_iconChanged;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxIconChangedEventArgs> newHandler = (EventHandler<BlackBoxIconChangedEventArgs>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_iconChanged, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxIconChangedEventArgs> handler;
      EventHandler<BlackBoxIconChangedEventArgs> compareHandler = this.m_iconChanged;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxIconChangedEventArgs> newHandler = (EventHandler<BlackBoxIconChangedEventArgs>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_iconChanged, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the measuring status of the black box has changed.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxMeasuringStatusChangedEventArgs> MeasuringStatusChanged
  {
    add
    {
      EventHandler<BlackBoxMeasuringStatusChangedEventArgs> handler;
      EventHandler<BlackBoxMeasuringStatusChangedEventArgs> compareHandler = this.m_measuringStatusChanged;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxMeasuringStatusChangedEventArgs> newHandler = (EventHandler<BlackBoxMeasuringStatusChangedEventArgs>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_measuringStatusChanged, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxMeasuringStatusChangedEventArgs> handler;
      EventHandler<BlackBoxMeasuringStatusChangedEventArgs> compareHandler = this.m_measuringStatusChanged;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxMeasuringStatusChangedEventArgs> newHandler = (EventHandler<BlackBoxMeasuringStatusChangedEventArgs>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_measuringStatusChanged, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Occurs when the action set of the black box has changed.
  /// </summary>
  /// <threadsafety static="true" instance="false" />
  public event EventHandler<BlackBoxActionsChangedEventArgs> ActionsChanged
  {
    add
    {
      EventHandler<BlackBoxActionsChangedEventArgs> handler;
      EventHandler<BlackBoxActionsChangedEventArgs> compareHandler = this.m_actionsChanged;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxActionsChangedEventArgs> newHandler = (EventHandler<BlackBoxActionsChangedEventArgs>)Delegate.Combine(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_actionsChanged, newHandler, handler);
      } while (compareHandler != handler);
    }
    remove
    {
      EventHandler<BlackBoxActionsChangedEventArgs> handler;
      EventHandler<BlackBoxActionsChangedEventArgs> compareHandler = this.m_actionsChanged;
      do
      {
        handler = compareHandler;
        EventHandler<BlackBoxActionsChangedEventArgs> newHandler = (EventHandler<BlackBoxActionsChangedEventArgs>)Delegate.Remove(handler, value);
        compareHandler = Interlocked.CompareExchange(ref this.m_actionsChanged, newHandler, handler);
      } while (compareHandler != handler);
    }
  }

  /// <summary>
  ///   Gets a value indicating whether the communication with the running black box is started.
  /// </summary>
  /// <value>A value indicating whether the communication with the running black box is started.</value>
  /// <threadsafety static="true" instance="true" />
  public bool IsStarted
  {
    get
    {
      lock (Locker)
      {
        return m_isStarted;
      }
    }
  }

  /// <summary>
  /// Gets a value indicating whether the communication was canceled.
  /// </summary>
  /// <value>
  /// A value indicating whether the communication was canceled.
  /// </value>
  /// <threadsafety static="true" instance="true" />
  public bool IsCanceled
  {
    get
    {
      lock (Locker)
      {
        return m_isCanceled;
      }
    }

    protected set
    {
      lock (Locker)
      {
        m_isCanceled = value;
      }
    }
  }

  /// <summary>
  ///   Cancels the communication with the running black box.
  /// </summary>
  /// <exception cref="WorkerNotInProgressException">The communication with the running black box is not started.</exception>
  /// <threadsafety static="true" instance="true" />
  public void Cancel()
  {
    if (!IsStarted)
    {
      throw new WorkerNotInProgressException();
    }

    if (Notified)
    {
      return;
    }

    Notified = true;
    cancelEvent.Set();
  }

  /// <summary>
  ///   Runs the asynchronous actions defined by the staring mechanims before starting the communication routine.
  /// </summary>
  /// <returns>The result of the execution.</returns>
  /// <exception cref="WorkerAlreadyInProgressException">The communication with the running black box is already started.</exception>
  /// <threadsafety static="true" instance="true" />
  public Task<T> GetResultAsync()
  {
    if (!TrySetStarted(true))
    {
      throw new WorkerAlreadyInProgressException();
    }

    //Worker can already have been cancelled if it gets cancelled before this method is called.
    //In this case we ignore the cancel flag.
    Notified = false;
    IsCanceled = false;
    cancelationToken = null;

    return ExecuteAsync();
  }

  /// <summary>
  ///   Starts the communication routine asynchronously.
  /// </summary>
  /// <exception cref="WorkerAlreadyInProgressException">The communication with the running black box is already started.</exception>
  /// <threadsafety static="true" instance="true" />
  public void StartAsync(CancellationToken? ct = null)
  {
    if (!TrySetStarted(true))
    {
      throw new WorkerAlreadyInProgressException();
    }

    cancelationToken = ct;

    Notified = false;
    IsCanceled = false;
    ThreadPool.QueueUserWorkItem(CoreAsync);
  }

  /// <summary>
  ///   Wakes the user interface of the black box up
  /// </summary>
  /// <threadsafety static="true" instance="true" />
  public void WakeUp()
  {
    Enqueue(new BlackBoxCommand.WakeUp());
  }

  /// <summary>
  ///   Recovers the action set of the current black box screen.
  /// </summary>
  /// <threadsafety static="true" instance="true" />
  public void RequestAvailableActions()
  {
    Enqueue(new BlackBoxCommand.Help("asset"));
  }

  /// <summary>
  ///   Notifies the black box the specified action was executed.
  /// </summary>
  /// <param name="actionCommand">The action that was executed.</param>
  /// <threadsafety static="true" instance="true" />
  public void ExecuteAction(string actionCommand)
  {
    Enqueue(new BlackBoxCommand.Action(actionCommand));
  }

  /// <summary>
  ///   Recovers the key set of the current black box screen.
  /// </summary>
  /// <threadsafety static="true" instance="true" />
  public void RequestAvailableKeys()
  {
    Enqueue(new BlackBoxCommand.Help("keys"));
  }

  /// <summary>
  ///   Notifies the black box the specified key was pressed.
  /// </summary>
  /// <param name="key">The key that was pressed.</param>
  /// <threadsafety static="true" instance="true" />
  public void SendKey(string key)
  {
    Enqueue(new BlackBoxCommand.Key(key));
  }

  /// <summary>
  ///   Notifies the black box that it the specified messages has been replied.
  /// </summary>
  /// <param name="message">The replied message.</param>
  /// <param name="reply">The value of the reply.</param>
  /// <exception cref="BlackBoxOperationErrorException">The specified message cannot be replied.</exception>
  /// <threadsafety static="true" instance="true" />
  public void ReplyToMessage(BlackBoxMessage message, string reply)
  {
    Trace.TraceInformation("Black box worker is replying to a message");

    if (!(message is BlackBoxKeyboardMessage))
    {
      throw new BlackBoxOperationErrorException("The specified message cannot be replied");
    }

    Trace.TraceInformation("Black box worker notify the disposition of a message (Identifier: " + message.Id + ", Reply: " + reply + ").");
    Enqueue(new BlackBoxCommand.Message(message.Id, "keyboard", reply));

    Trace.TraceInformation("Black box worker message replied");
  }

  /// <summary>
  ///   Notifies the black box that it the specified messages has been replied.
  /// </summary>
  /// <param name="message">The replied message.</param>
  /// <param name="reply">The value of the reply.</param>
  /// <exception cref="BlackBoxOperationErrorException">The specified message cannot be replied.</exception>
  /// <threadsafety static="true" instance="true" />
  public void ReplyToMessage(BlackBoxMessage message, BlackBoxMessageButtons reply)
  {
    Trace.TraceInformation("Black box worker is replying to a message");

    if (!(message is BlackBoxNotificationMessage || message is BlackBoxAskMessage || message is BlackBoxCustomMessage))
    {
      throw new BlackBoxOperationErrorException("The specified message cannot be replied");
    }

    Trace.TraceInformation("Black box worker notify the disposition of a message (Identifier: " + message.Id + ", Reply: " + reply + ").");
    Enqueue(new BlackBoxCommand.Message(message.Id, "buttons", Enum.GetName(typeof(BlackBoxMessageButtons), reply)));

    Trace.TraceInformation("Black box worker reply to a message");
  }

  /// <summary>
  /// Send the instrument response.
  /// </summary>
  /// <param name="iResponse">The response data.</param>
  public void Send(Ion.Sdk.Ici.Channel.BlackBox.Message.Response<IInspection> iResponse)
  {
    Trace.TraceInformation(ResourceTextDecoder.DecodeText("", 62141));

    if (!(iResponse.GetRequest() is PerformInspection))
    {
      throw new BlackBoxOperationErrorException("The response cannot be sent");
    }

    var commands = SerializeInspection(iResponse.Payload)
      .ToList();

    commands.Add(new BlackBoxCommand.Inspection.GeneralStatus(iResponse.Payload));
    commands.Add(new BlackBoxCommand.Action(Ion.Sdk.Ici.BlackBox.Predefined.Actions.StopTest));

    foreach (var cmd in commands)
      Enqueue(cmd);


    Trace.TraceInformation("Black box worker reply to a message");
  }

  /// <summary>
  /// Serialize the inspection into the format used by the black box part.
  /// </summary>
  /// <param name="inspection">The inspection.</param>
  /// <returns>
  /// The associated black box info.
  /// </returns>
  static IEnumerable<BlackBoxCommand> SerializeInspection(IInspection inspection)
  {

    foreach( var child in inspection.Children)
    {
      yield return new BlackBoxCommand.Inspection.CheckBox(child);

      foreach ( var childCommand in SerializeInspection(child))
      {
        yield return childCommand;
      }
    }
  }

  /// <summary>
  /// Initializes a new instance of the <see cref="BlackBoxWorker{T}"/> class.
  /// </summary>
  /// <param name="instrumentConnection">The connection to the instrument.</param>
  /// <param name="instrumentChannel">The communication channel with the instrument.</param>
  /// <param name="configuration">The configuration.</param>
  protected BlackBoxWorker(IppConnection instrumentConnection, InstrumentChannel instrumentChannel, Ion.Sdk.Ici.Channel.BlackBox.IConfiguration configuration)
  {
    this.m_instrumentConnection = instrumentConnection;
    this.m_instrumentChannel = instrumentChannel;
    this.Paused = configuration;
  }

  /// <summary>
  ///   Reads the black box protocol version reported by the instrument.
  /// </summary>
  /// <param name="connection">The connection to the instrument.</param>
  /// <returns>The black box protocol version.</returns>
  private VersionInfo ReadVersion(IppConnection connection)
  {
    IInstrumentInfo info = Ion.Sdk.Ici.Communication.Ipp.IppTools.GetInstrumentInfo(connection, () => false, progress => { }).Value;

    string version = info.GetAllProperties()
      .Where(pair => pair.Key == InstrumentInfo.KnownIds.GetName(InstrumentInfo.KnownIds.BlackBoxProtocolVersion))
      .Select(pair => pair.Value)
      .FirstOrDefault();

    if (version == null)
    {
      version = ResourceTextDecoder.DecodeText("", 62503);
    }

    return VersionInfo.Parse(version);
  }

  /// <summary>
  ///   Executes the asynchronous actions defined by the staring mechanims before starting the communication routine.
  /// </summary>
  /// <returns>The result of the execution.</returns>
  /// <threadsafety static="true" instance="true" />
  [DebuggerStepThrough]
  private async Task<T> ExecuteAsync()
  {
    try
    {
      return await RunAsync();
    }
    finally
    {
      TrySetStarted(false);
    }
  }

  /// <summary>
  ///   Runs the communication loop with the black box while the worker is running.
  /// </summary>
  /// <returns>The result of the black box.</returns>
  /// <exception cref="BlackBoxOperationErrorException">An error was signaled by the black box.</exception>
  [DebuggerStepThrough]
  private async Task<T> RunLoopAsync()
  {
    CancellationToken token = cancelationToken.GetValueOrDefault();
    IsRunning = true;
    Result = default(T);
    Initialize();

    while (IsRunning)
    {
      if (token.IsCancellationRequested)
      {
        IsCanceled = true;
        throw new SdkStateException();
      }

      WaitHandle.WaitAny(new WaitHandle[] { cancelEvent, packageEvent, commandEvent, token.WaitHandle });

      if (token.IsCancellationRequested)
      {
        IsCanceled = true;
        throw new SdkStateException();
      }

      if (cancelEvent.WaitOne(0))
      {
        cancelEvent.Reset();

        IsCanceled = true;
        throw new SdkStateException();
      }

      if (packageEvent.WaitOne(0))
      {
        packageEvent.Reset();

        while (incomingCommands.Count > 0)
        {
          BlackBoxCommand command;

          if (!incomingCommands.TryDequeue(out command))
            continue;

          var response = await BlackBoxResponse.ResolveAsync(command);

          switch (response)
          {
            case BlackBoxResponse.Help.Key k:
              OnKeysRequested(new BlackBoxRequestedKeysEvent(k.Payload.Select(key => key.Trim())));
              break;

            case BlackBoxResponse.Help.Action a:
              OnActionsRequested(new BlackBoxRequestedActionsEvent(a.Payload.Select(action => action.Trim())));
              break;

            case BlackBoxResponse.Message m:
              OnMessageReceived(new BlackBoxMessageEventArgs(m.Payload));
              break;

            case BlackBoxResponse.Commander c:
              OnCommanderActivated(new BlackBoxCommanderEventArgs(c.Key));
              break;

            case BlackBoxResponse.Error e:
              OnErrorOccurred(new BlackBoxErrorEventArgs(e.Payload, e.Comment));
              if (!ThrowOnError)
                throw new BlackBoxOperationErrorException("An exception was signaled by the black box", e.Payload, e.Comment);
              break;

            default:
              await HandleResponse(response);
              break;
          }
        }
      }

      if (commandEvent.WaitOne(0))
      {
        commandEvent.Reset();

        while (outgoingCommands.Count > 0)
        {
          BlackBoxCommand toSend;

          if (outgoingCommands.TryDequeue(out toSend))
            Ion.Sdk.Ici.BlackBox.BlackBoxService.SendCommand(ResultReceived, toSend);
        }
      }
    }

    return Result;
  }

  /// <summary>
  /// Handles a response that is not processed by the worker itself.
  /// </summary>
  /// <param name="response">The response.</param>
  /// <returns>The awaitable</returns>
  protected abstract Task HandleResponse(BlackBoxResponse response);

  /// <summary>
  /// Called before the communication loop starts.
  /// </summary>
  protected abstract void Initialize();

  /// <summary>
  ///   Queues a command to be sent to the black box.
  /// </summary>
  /// <param name="command">The command to send.</param>
  /// <exception cref="SdkFailureException">The communication with the running black box is not started.</exception>
  private void Enqueue(BlackBoxCommand command)
  {
    lock (Locker)
    {
      if (!IsStarted)
      {
        throw new SdkFailureException();
      }

      outgoingCommands.Enqueue(command);
      commandEvent.Set();
    }
  }


  /// <summary>
  /// The cancelation token. When it is cancelled, the worker cancel itselfs.
  /// </summary>
  CancellationToken? cancelationToken = default;


  #region Protection logic

  /// <summary>
  ///   Indicates whether a cancellation of the worker was requested.
  /// </summary>
  private bool m_cancelled;

  /// <summary>
  ///   Indicates whether the worker is started.
  /// </summary>
  private bool m_isStarted;

  /// <summary>
  /// Indicates whether the communication was canceled.
  /// </summary>
  private bool m_isCanceled;

  /// <summary>
  ///   The object used to lock the data.
  /// </summary>
  private readonly object Locker = new object();

  /// <summary>
  ///   Sets whether the worker is started.
  /// </summary>
  /// <param name="started">The new started state.</param>
  /// <returns>True if the state has changed. False if the worker already was in that state.</returns>
  private bool TrySetStarted(bool started)
  {
    lock (Locker)
    {
      bool changed = m_isStarted != started;
      if (changed && started)
      {
        outgoingCommands.Clear();
        cancelEvent.Reset();
        commandEvent.Reset();
      }
      m_isStarted = started;
      return changed;
    }
  }

  #endregion

  #region Event-related

  /// <summary>
  ///   Handles the ConnectionPackageReceived event of the underlying black box connection.
  /// </summary>
  /// <param name="sender">The sender.</param>
  /// <param name="e">The event data.</param>
  protected virtual void ReceivePackages(object sender, EventArgs e)
  {
    while (m_instrumentConnection.ArePackagesAvailable)
    {
      IIppPackage package;
      if (m_instrumentConnection.ReceivePackage(out package) != IppConnection.ReceiveResult.Ok)
      {
        continue;
      }

      EventHandler handler = this.m_started;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }

      string serializedResponse = IppPackageHelper.ConvertByteListToText(package.GetContent())
        .Trim();
      BlackBoxCommand command = BlackBoxCommand.Parse(serializedResponse);

      if (command != null)
      {
        incomingCommands.Enqueue(command);
        packageEvent.Set();
      }
    }
  }

  /// <summary>
  ///   Invokes the KeysRequested event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnKeysRequested(BlackBoxRequestedKeysEvent @event)
  {
    EventHandler<BlackBoxRequestedKeysEvent> handler = m_keysRequested;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the ActionsRequested event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnActionsRequested(BlackBoxRequestedActionsEvent @event)
  {
    EventHandler<BlackBoxRequestedActionsEvent> handler = m_actionsRequested;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the ErrorOccurred event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnErrorOccurred(BlackBoxErrorEventArgs @event)
  {
    EventHandler<BlackBoxErrorEventArgs> handler = m_errorSignaled;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the MessageReceived event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnMessageReceived(BlackBoxMessageEventArgs @event)
  {
    EventHandler<BlackBoxMessageEventArgs> handler = this.m_messageSignaled;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the CommanderChanged event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnCommanderActivated(BlackBoxCommanderEventArgs @event)
  {
    EventHandler<BlackBoxCommanderEventArgs> handler = this.m_commanderInformationSignaled;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the Finished event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnFinished(BlackBoxFinishedEventArgs<T> @event)
  {
    EventHandler<BlackBoxFinishedEventArgs<T>> handler = this.m_finished;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the IconChanged event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnIconChanged(BlackBoxIconChangedEventArgs @event)
  {
    EventHandler<BlackBoxIconChangedEventArgs> handler = this.m_iconChanged;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the MeasuringStatusChanged event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnMeasuringStatusChanged(BlackBoxMeasuringStatusChangedEventArgs @event)
  {
    EventHandler<BlackBoxMeasuringStatusChangedEventArgs> handler = this.m_measuringStatusChanged;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  /// <summary>
  ///   Invokes the ActionsChanged event.
  /// </summary>
  /// <param name="event">The event data.</param>
  protected void OnActionsChanged(BlackBoxActionsChangedEventArgs @event)
  {
    EventHandler<BlackBoxActionsChangedEventArgs> handler = this.m_actionsChanged;
    if (handler == null)
    {
      return;
    }

    handler(this, @event);
  }

  #endregion

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler m_started;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxRequestedKeysEvent> m_keysRequested;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxRequestedActionsEvent> m_actionsRequested;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxErrorEventArgs> m_errorSignaled;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxMessageEventArgs> m_messageSignaled;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxCommanderEventArgs> m_commanderInformationSignaled;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxFinishedEventArgs<T>> m_finished;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxIconChangedEventArgs> m_iconChanged;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxMeasuringStatusChangedEventArgs> m_measuringStatusChanged;

  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private EventHandler<BlackBoxActionsChangedEventArgs> m_actionsChanged;

  /// <summary>
  ///   Gets the signal indicating whether the communication should be interrupted.
  /// </summary>
  /// <value>The signal indicating whether the communication should be interrupted.</value>
  /// <threadsafety static="true" instance="true" />
  protected ManualResetEvent cancelEvent = new ManualResetEvent(false);

  /// <summary>
  ///   Gets the signal indicating that commands were received from the black box.
  /// </summary>
  /// <value>The signal indicating that commands were received from the black box.</value>
  /// <threadsafety static="true" instance="true" />
  protected ManualResetEvent packageEvent = new ManualResetEvent(false);

  /// <summary>
  /// Indicates whether output commands are available and should be transmitted
  /// </summary>
  protected ManualResetEvent commandEvent = new ManualResetEvent(false);

  /// <summary>
  ///   Gets the version info.
  /// </summary>
  /// <value>
  ///   The version info.
  /// </value>
  protected VersionInfo StepEndDecided { get; private set; }

  /// <summary>
  ///   Gets the configuration.
  /// </summary>
  /// <value>
  ///   The configuration.
  /// </value>
  protected Ion.Sdk.Ici.Channel.BlackBox.IConfiguration Paused { get; private set; }

  /// <summary>
  ///   Gets the instrument connection.
  /// </summary>
  /// <value>The instrument connection.</value>
  /// <threadsafety static="true" instance="true" />
  protected IppConnection ResultReceived { get { return m_instrumentConnection; } }

  /// <summary>
  ///   Gets the instrument channel.
  /// </summary>
  /// <value>The instrument channel.</value>
  /// <threadsafety static="true" instance="true" />
  protected InstrumentChannel Progressed { get { return m_instrumentChannel; } }

  /// <summary>
  ///   The connection to the instrument.
  /// </summary>
  private readonly IppConnection m_instrumentConnection;

  /// <summary>
  ///   The communication channel with the instrument.
  /// </summary>
  private readonly InstrumentChannel m_instrumentChannel;

  /// <summary>
  ///   The queue used to accumulate the commands to send received from clients.
  /// </summary>
  protected ConcurrentQueue<BlackBoxCommand> outgoingCommands = new ConcurrentQueue<BlackBoxCommand>();

  /// <summary>
  ///   The queue used to accumulate the commands received from the black box.
  /// </summary>
  protected ConcurrentQueue<BlackBoxCommand> incomingCommands = new ConcurrentQueue<BlackBoxCommand>();
}
