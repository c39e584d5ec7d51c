using System.Collections.Concurrent;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici;
using Ion.Sdk.Idi;
using Ion.Sdk.Tests.Instruments;
using Xunit;
using static Ion.Sdk.Tests.BlackBox.BlackBoxRunTests;
using Message = Ion.Sdk.Ici.Channel.BlackBox.Message;

namespace Ion.Sdk.Tests.BlackBox;

// Auto sequences held by the stand-in (<store>/sequences/<name>.txt), answered through the channel's hub.
public class AutoSequenceTests
{
    private static StandIn WithSequence(string name, params string[] steps)
    {
        var standIn = new StandIn(BlackBoxRunTests.Instrument);
        Directory.CreateDirectory(Path.Combine(standIn.Store, "sequences"));
        File.WriteAllLines(Path.Combine(standIn.Store, "sequences", name + ".txt"), steps);
        return standIn;
    }

    [Fact]
    public async Task RunsAnAutoSequenceAnsweredThroughTheHub()
    {
        // Seven steps cover a test, a one-second passive pause, a step-end decision, an
        // inspection, a question, a keyboard entry and appliance info, which has no handler here.
        using var standIn = WithSequence("Socket",
            "TEST 2 30=230", "PAUSE Passive 1 Plug in", "DECISION", "INSPECTION Visual: Cable, Plug", "MESSAGE ASK Continue?", "MESSAGE KEYBOARD PIN", "APPLIANCE T-1 2.1 7");
        using var blackBox = await OpenAsync(standIn);
        var seen = new ConcurrentQueue<string>();
        var results = new ConcurrentQueue<string>();
        using var a = On<Message.AutoSequenceResult>(blackBox, m => results.Enqueue(m.Test.Measurement.Results.Get(3).Value?.GetText()));
        using var b = On<Message.AutoSequencePause>(blackBox, m => seen.Enqueue("pause " + m.Duration.TotalSeconds + " " + m.Text));
        using var c = On<Message.AutoSequenceStepEndDecision>(blackBox, m =>
        {
            seen.Enqueue("decision");
            blackBox.ExecuteAction(Ion.Sdk.Ici.BlackBox.Predefined.Actions.Proceed);
        });
        using var d = On<Message.PerformInspection>(blackBox, m =>
        {
            seen.Enqueue("inspection " + string.Join(",", m.Inspection.Children.OfType<CustomInspection>().Select(i => i.Name)));
            // Appending the inspection itself sets the root's value too, each item taking its
            // first predefined value, before the whole tree is sent back.
            foreach (var item in m.Inspection.Children.Append(m.Inspection))
                item.Value = item.PredefinedValues.First();
            Channel.BlackBox.Publish(m.CreateResponse(m.Inspection));
        });
        using var e = On<Message.Question>(blackBox, m =>
        {
            seen.Enqueue("question " + m.Text);
            Channel.BlackBox.Publish(m.CreateResponse(BlackBoxMessageButtons.Yes));
        });
        using var f = On<Message.Keyboard>(blackBox, m =>
        {
            seen.Enqueue("keyboard " + m.Text);
            Channel.BlackBox.Publish(m.CreateResponse("1234"));
        });

        // The shared timeout makes a run left waiting on an unanswered message fail the test
        // instead of hanging it.
        var status = await blackBox.StartAutoSequenceAsync("Socket", Germany, false).WaitAsync(BlackBoxRunTests.Timeout);

        Assert.Equal(GeneralStatus.Passed, status);
        Assert.Equal(new[] { "230" }, results);
        // The expected order follows the step order in the sequence file.
        Assert.Equal(new[] { "pause 1 Plug in", "decision", "inspection Cable,Plug", "question Continue?", "keyboard PIN" }, seen);
    }

    [Fact]
    public async Task StopsASequenceThatWaits()
    {
        // The zero-second pause is expected to wait until stopped; Stop from its handler must end
        // the run as Aborted before the TEST step after it yields any result.
        using var standIn = WithSequence("Wait", "PAUSE Passive 0 Press on", "TEST 2 30=230");
        using var blackBox = await OpenAsync(standIn);
        var results = 0;
        using var a = On<Message.AutoSequencePause>(blackBox, m => blackBox.Stop());
        using var b = On<Message.AutoSequenceResult>(blackBox, m => results++);

        Assert.Equal(GeneralStatus.Aborted, await blackBox.StartAutoSequenceAsync("Wait", Germany, false).WaitAsync(BlackBoxRunTests.Timeout));
        Assert.Equal(0, results);
    }
}
