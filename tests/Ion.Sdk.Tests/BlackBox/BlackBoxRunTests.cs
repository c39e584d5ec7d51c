/*
 * Runs BlackBox jobs end to end against a StandIn reached over Ethernet on the loopback address.
 * Each test starts its own StandIn and channel and disposes both when it ends. Messages are
 * observed through On subscriptions that are disposed together with the test. Every wait is
 * bounded by Timeout, so a hung job fails the test instead of blocking it.
 */
using System.Collections.Concurrent;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici;
using Ion.Sdk.Idi;
using Ion.Sdk.Tests.Instruments;
using Xunit;
using Message = Ion.Sdk.Ici.Channel.BlackBox.Message;

namespace Ion.Sdk.Tests.BlackBox;

// Remote tests on the instrument stand-in's BlackBox mode: measurement 1 gives results 1 and 2, measurement 2 result 3,
// each the sum of the parameter values sent.
public class BlackBoxRunTests
{
    /// <summary>
    /// The error test edits this exact text for measurement 2 with a string Replace, so the two
    /// must match.
    /// </summary>
    internal const string Instrument = """{"mode":"ipp","properties":{"20":"SIM-1","13":"7.18.1700","4":"2.1.7","21":"SIMCODE","24":"1.0.0"},"measurements":{"1":[1,2],"2":[3]}}""";
    internal static readonly Region Germany = new Region(1, 11);
    internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

    internal static async Task<IBlackBoxChannelTaskSource> OpenAsync(StandIn standIn) =>
        Channel.BlackBox.Create(await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2));

    // The hub's messages of one channel, as they come.
    internal static IDisposable On<T>(IBlackBoxChannelTaskSource blackBox, Action<T> handle) where T : Message =>
        Channel.BlackBox.Get<T>().Subscribe(m => { if (ReferenceEquals(m.Channel, blackBox)) handle(m); });

    /// <summary>
    /// Builds measurement 2 with its single parameter set to the given text. Its result 3 then
    /// carries the number, for example "400" from "400 V".
    /// </summary>
    private static SingleTest Voltage(string value)
    {
        var measurement = EmptyMeasurement.Create(2, Germany);
        measurement.Parameters.Single().SetValue(value);
        return new SingleTest(measurement);
    }

    [Fact]
    public async Task RunsASingleTestAndReturnsItsResults()
    {
        using var standIn = new StandIn(Instrument);
        using var blackBox = await OpenAsync(standIn);

        // With the touch test disabled, no prompt has to be answered before the result arrives.
        var done = await blackBox.StartAsync(Voltage("400 V"), touchTestEnabled: false).WaitAsync(Timeout);

        Assert.Equal("400", done.Measurement.Results.Get(3).Value?.GetText());
    }

    [Fact]
    public async Task RaisesTheTouchTestPromptAndTheIntermediateResults()
    {
        using var standIn = new StandIn(Instrument);
        using var blackBox = await OpenAsync(standIn);
        var touch = new ConcurrentQueue<string>();
        var result = new TaskCompletionSource<string>();
        // Answering "Required" with StartTest lets the test go on, and "Passed" then follows,
        // which gives the order the assertion expects.
        using var a = On<Message.TouchTest>(blackBox, m =>
        {
            touch.Enqueue(m.Option);
            if (m.Option == "Required")
                blackBox.ExecuteAction(Ion.Sdk.Ici.BlackBox.Predefined.Actions.StartTest);
        });
        // TrySetResult keeps only the first intermediate result with base ID 2 and ignores any
        // later ones.
        using var b = On<Message.IntermediateResult>(blackBox, m => { if (m.Result.BaseId == 2) result.TrySetResult(m.Result.Value?.GetText()); });
        var measurement = EmptyMeasurement.Create(1, Germany);
        // Parameter 28 is the only value sent, so results 1 and 2 both sum to 16.
        measurement.Parameters.Get(28).SetValue("16");

        var done = await blackBox.StartAsync(new SingleTest(measurement), sendIntermediateResuls: true, touchTestEnabled: true).WaitAsync(Timeout);

        Assert.Equal(new[] { "Required", "Passed" }, touch);
        Assert.Equal("16", await result.Task.WaitAsync(Timeout));
        Assert.Equal("16", done.Measurement.Results.Get(1).Value?.GetText());
    }

    [Fact]
    public async Task WakesUpAnswersKeysAndActionsAndGoesOnAtAKey()
    {
        using var standIn = new StandIn(Instrument);
        using var blackBox = await OpenAsync(standIn);
        var keys = new TaskCompletionSource<List<string>>();
        using var a = On<Message.TouchTest>(blackBox, m =>
        {
            if (m.Option != "Required")
                return;
            // The wake-up finishes before the actions and keys are requested. The AvailableKeys
            // handler's Enter lets the test go on.
            blackBox.WakeUpAsync().GetAwaiter().GetResult();
            blackBox.RequestAvailableActions();
            blackBox.RequestAvailableKeys();
        });
        using var b = On<Message.AvailableKeys>(blackBox, m =>
        {
            keys.TrySetResult(m.Keys);
            blackBox.SendKey(Ion.Sdk.Ici.BlackBox.Predefined.Keys.Enter);
        });
        var actions = new ConcurrentQueue<string>();
        using var c = On<Message.AvailableActions>(blackBox, m => actions.Enqueue(string.Join(",", m.Actions)));

        // This start leaves touchTestEnabled unset and relies on the "Required" prompt arriving to
        // drive the handlers above.
        var done = await blackBox.StartAsync(Voltage("230 V")).WaitAsync(Timeout);

        Assert.Contains("Esc", await keys.Task);
        Assert.Equal(new[] { "StartTest,Break", "StartTest,Break" }, actions);
        Assert.Equal("230", done.Measurement.Results.Get(3).Value?.GetText());
    }

    [Fact]
    public async Task WakesUpAndResetsBetweenRuns()
    {
        using var standIn = new StandIn(Instrument);
        using var blackBox = await OpenAsync(standIn);
        await blackBox.StartAsync(Voltage("230 V"), touchTestEnabled: false).WaitAsync(Timeout);

        // The same channel has to accept WakeUp and Reset after a finished job and still run a
        // second test.
        await blackBox.WakeUpAsync().WaitAsync(Timeout);
        await blackBox.ResetAsync().WaitAsync(Timeout);

        var done = await blackBox.StartAsync(Voltage("400 V"), touchTestEnabled: false).WaitAsync(Timeout);
        Assert.Equal("400", done.Measurement.Results.Get(3).Value?.GetText());
    }

    // The instrument's errors before a test starts fail the job; a cancelled test ends the job as cancelled and leaves
    // the channel ready for the next one.
    [Fact]
    public async Task FailsOnAnInstrumentErrorAndCancelsATest()
    {
        // Renaming the key of measurement 2 to 3 means Voltage's start fails, and the test expects
        // error number 2 from it.
        using var standIn = new StandIn(Instrument.Replace("\"2\":[3]", "\"3\":[3]"));
        using var blackBox = await OpenAsync(standIn);
        var errors = new ConcurrentQueue<int>();
        // This subscription stays for the whole test, so the later errors add to the same queue.
        using var a = On<Message.Error>(blackBox, m => errors.Enqueue(m.ErrorNumber));

        var error = await Assert.ThrowsAsync<BlackBoxOperationErrorException>(() => blackBox.StartAsync(Voltage("230 V")).WaitAsync(Timeout));
        Assert.Equal(2, error.Error);
        Assert.Equal(new[] { 2 }, errors);
        // Starting an auto sequence named "None" fails with error 3, and the channel stays usable.
        Assert.Equal(3, (await Assert.ThrowsAsync<BlackBoxOperationErrorException>(() => blackBox.StartAutoSequenceAsync("None", Germany, false).WaitAsync(Timeout))).Error);

        // Once the test runs, an error (an action not possible now) is only reported; the test is cancelled then.
        using var cancel = new CancellationTokenSource();
        // Every touch test prompt gets Proceed, and the test then expects error 4. The error
        // handler cancels the token, which ends the job as cancelled.
        using var b = On<Message.TouchTest>(blackBox, m => blackBox.ExecuteAction(Ion.Sdk.Ici.BlackBox.Predefined.Actions.Proceed));
        using var c = On<Message.Error>(blackBox, m => cancel.Cancel());
        var measurement = EmptyMeasurement.Create(1, Germany);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => blackBox.StartAsync(new SingleTest(measurement), cancellationToken: cancel.Token).WaitAsync(Timeout));
        Assert.Equal(new[] { 2, 3, 4 }, errors);

        // Reusing the same measurement shows the channel runs normally right after the cancelled
        // job.
        measurement.Parameters.Get(28).SetValue("16");
        var done = await blackBox.StartAsync(new SingleTest(measurement), touchTestEnabled: false).WaitAsync(Timeout);
        Assert.Equal("16", done.Measurement.Results.Get(2).Value?.GetText());
    }

    // A worker run through GetResultAsync stays started until its test ends, so it can be cancelled meanwhile.
    [Fact]
    public async Task AWorkerAwaitedThroughItsResultCanBeCancelledWhileItRuns()
    {
        using var standIn = new StandIn(Instrument);
        using var source = await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);
        var configuration = (Channel.BlackBox.ISingleTestConfiguration)Channel.BlackBox.Create(source);
        // The Idi test is turned into its Ici form so it can be handed straight to the instrument
        // channel.
        var test = await ((IObjectInitializer<Ion.Sdk.Ici.Data.Tests.IciSingleTest>)Voltage("230 V")).ToObjectAsync();
        var worker = ((InstrumentChannel)source.Channel).StartSingleTest(test, configuration);

        // The result task is taken but not awaited, so the worker is still running when Cancel is
        // called.
        var run = worker.GetResultAsync();
        Assert.True(worker.IsStarted);
        worker.Cancel();

        await Assert.ThrowsAsync<SdkStateException>(() => run.WaitAsync(Timeout));
        Assert.False(worker.IsStarted);
    }
}
