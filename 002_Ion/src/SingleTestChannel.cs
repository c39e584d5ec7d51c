/*
 * Runs one test on a black-box instrument channel and turns the instrument's replies into events
 * and a final result. Initialize sends a start command built from the requested test and the
 * configuration. HandleResponse first takes the instrument's Start reply as the current test.
 * Every later single-test reply is merged into that test, then turned into a result, icon, status,
 * actions or touch-test event. The End reply stops the worker and publishes the current test as
 * its Result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;
using static Ion.Sdk.Ici.BlackBox;
using static Ion.Sdk.Ici.BlackBoxCommand;
using static Ion.Sdk.Ici.BlackBoxResponse;
using BB = Ion.Sdk.Ici.Channel.BlackBox;

internal class SingleTestChannel : BlackBoxWorker<IciSingleTest>
{
    //
    // ctor

    internal SingleTestChannel(IppConnection connection, InstrumentChannel instChannel, IciSingleTest test, BB.ISingleTestConfiguration config) : base(connection, instChannel, config)
    {
        _cfg = config;
        _startTest = test;
    }


    //
    // fields

    readonly BB.ISingleTestConfiguration _cfg;
    readonly IciSingleTest _startTest;


    //
    // properties

    IciSingleTest StartTest => _startTest;

    /// <summary>
    /// Holds nothing until the Start reply arrives; from then on it is the instrument's copy of the
    /// test, not StartTest, and every later reply is merged into it.
    /// </summary>
    IciSingleTest _curTest;
    IciSingleTest CurTest
    {
        get => _curTest;
        set => _curTest = value;
    }


    //
    // events

    public event EventHandler<BlackBoxResultEventArgs<(int measurementIndex, int streamCount, int? streamStepIndex, int measurementId, IciMeasurementGraphStream)>> GraphStreamResultReceived;
    public event EventHandler<BlackBoxResultEventArgs<(int measurementIndex, int stepIndex, int measurementId, IciMeasurementResult)>> MeasurementResultReceived;
    public event EventHandler<BlackBoxResultEventArgs<TouchTestMessage>> TouchTestReceived;


    protected void OnMeasurementResult(BlackBoxResultEventArgs<(int measurementIndex, int stepIndex, int measurementId, IciMeasurementResult)> e) => MeasurementResultReceived?.Invoke(this, e);
    protected void OnGraphStreamResult(BlackBoxResultEventArgs<(int measurementIndex, int streamCount, int? streamStepIndex, int measurementId, IciMeasurementGraphStream)> e) => GraphStreamResultReceived?.Invoke(this, e);
    protected void OnTouchTestResult(BlackBoxResultEventArgs<TouchTestMessage> e) => TouchTestReceived?.Invoke(this, e);


    //
    // methods

    protected override void Initialize()
    {
        // Every option is read from the configuration at the moment the command is sent, and
        // ResultReceived is passed as the callback for the replies.
        BlackBoxService.SendCommand(ResultReceived, new StartSingleTest(StartTest)
        {
            HvPassword = _cfg.HighVoltagePassword,
            SendIntermediateResults = _cfg.SendIntermediateResults,
            TouchTest = _cfg.TouchTestEnabled,
            ConfiguratorLocation = _cfg.ConfiguratorLocation,
        });
    }


    protected override async Task HandleResponse(BlackBoxResponse response)
    {
        if(response is SingleTest.Start startMessage)
        {
            // Errors are made to throw only after the instrument has acknowledged the start, and
            // the Start reply itself is not merged or forwarded as an event.
            ThrowOnError = true;
            CurTest = startMessage.Payload;
            return;
        }

        // Replies that are not single-test responses are dropped here, so the switch below never
        // sees them.
        var resp = response as ISingleTestResponse;
        if(resp is null) return;

        // Runs before the switch for every single-test reply, icon and status ones included, so
        // event handlers and the final Result see CurTest already updated; it relies on Start
        // having set CurTest.
        await BlackBox.AddResultToMeasurementAsync(resp, CurTest);

        switch (resp)
        {
            case SingleTest.IntermediateResult result:
                {
                    // Forwarding is gated by the configuration, but the reply is still merged
                    // above; measurement and step indices are always reported as 0 here.
                    if (_cfg.SendIntermediateResults)
                        OnMeasurementResult(new BlackBoxResultEventArgs<(int measurementIndex, int stepIndex, int measurementId, IciMeasurementResult)>((0, 0, CurTest.Measurement.MeasurementId, result.Payload)));

                    break;
                };

            case SingleTest.IntermediateResultStream resultStream:
                {
                    // The tuple is filled by position: StepIndex becomes measurementIndex,
                    // StepCount becomes streamCount and Index becomes streamStepIndex, so
                    // StepIndex 2, StepCount 5, Index 3 gives (2, 5, 3, id, payload).
                    if(_cfg.SendIntermediateResults)
                        OnGraphStreamResult(new BlackBoxResultEventArgs<(int measurementIndex, int streamCount, int? streamStepIndex, int measurementId, IciMeasurementGraphStream)>((resultStream.StepIndex, resultStream.StepCount, resultStream.Index, CurTest.Measurement.MeasurementId, resultStream.Payload)));

                    break;
                }

            case SingleTest.IconOn iconActive:
                {
                    OnIconChanged(new BlackBoxIconChangedEventArgs(iconActive.Id, true));

                    break;
                };

            case SingleTest.IconOff iconActive:
                {
                    OnIconChanged(new BlackBoxIconChangedEventArgs(iconActive.Id, false));

                    break;
                };

            case SingleTest.TouchTest touchTest:
                {
                    // The payload is unwrapped with Value before being raised, so handlers receive
                    // the TouchTestMessage itself rather than a nullable.
                    OnTouchTestResult(new BlackBoxResultEventArgs<TouchTestMessage>(touchTest.Payload.Value));

                    break;
                };

            case SingleTest.MeasuringStatusOn msActive:
                {
                    OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(msActive.Id, true, msActive.Value));

                    break;
                };

            case SingleTest.MeasuringStatusOff msActive:
                {
                    OnMeasuringStatusChanged(new BlackBoxMeasuringStatusChangedEventArgs(msActive.Id, false, msActive.Value));

                    break;
                };

            case SingleTest.Actions actions:
                {
                    OnActionsChanged(new BlackBoxActionsChangedEventArgs(actions.Payload));

                    break;
                };

            case SingleTest.End endMessage:
                {
                    // The run ends here, and Result becomes CurTest with every earlier reply
                    // already merged in.
                    IsRunning = false;
                    Result = CurTest;

                    break;
                }
        }
    }
}
