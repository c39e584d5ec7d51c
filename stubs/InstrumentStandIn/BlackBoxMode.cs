// Instrument stand-in: the BlackBox mode of the IPP mode, in which the host drives the instrument as its remote screen and
// keyboard. Each command is one S package, elements separated by ';', each "PRIMARY [ALTERNATE] [(DETAIL)]" (002:
// BlackBoxCommand); each line sent back is one S package too, in the spellings 002's BlackBoxResponse and BlackBoxService read.
// - BLACKBOX ON|OFF and RESET are acknowledged (ResultAcknowledgeNotification); OFF and RESET drop a running test or sequence.
//   STATUS answers "Status;Result (Passed)" while the mode is on, else (Failed). WAKEUP is taken without a reply.
// - HELP keys -> "HELP;# (<keys>)"; any other HELP -> "HELP;* (<the actions possible now>)". KEY Enter stands for the
//   action that goes on (Proceed, StartTest), KEY Esc for StopTest (Break); other known keys change nothing.
// - ST;START <measurement>;PARAMETER <id> (<value>)...: runs a measurement listed in instrument.json's "measurements". Its
//   parameters are echoed (ST;PARAMETER), each of its results is the sum of the numeric parameter values (ST;RESULT <id>
//   (<sum>);STATUS (...)), and the status is Passed when the sum is above 0, else Failed (ST;STATUS), then ST;END. With
//   TOUCH_TEST 1 it first sends ST;TOUCH_TEST (Required) and waits for ACTION StartTest (then TOUCH_TEST (Passed)) or Break.
// - AT;START (<name>): runs the steps in <store>/sequences/<name>.txt, one a line ('#' starts a comment):
//     TEST <measurement> [<parameter id>=<value> ...]     a measurement as above
//     PAUSE <type> <seconds> <text>                       AT;PAUSE; goes on after the seconds (0: never) or at ACTION Proceed
//     DECISION                                            AT;STEP_END_DECISION; waits for ACTION Proceed, Repeat (the step
//                                                         before again), Skip (the step after) or End (the sequence)
//     MESSAGE NOTIFICATION|ASK|KEYBOARD|CUSTOM <text>     MSG <step>; waits for the host's MSG <step> reply
//     INSPECTION <name>: <item>, <item> ...               IS lines (values Pass,Fail); takes the host's IS answers and, once
//                                                         it has IS GENERAL_STATUS, ends at ACTION StopTest with IS;END
//                                                         (a general status Fail... fails the sequence)
//     APPLIANCE <tsn> <version> <plaid>                   AT;APPLIANCE_INFO
//   then AT;STATUS (Passed, or Failed after a failed test or inspection) and AT;END. With STEP_INFO 1 the ST and IS lines
//   carry AT_STEP <step number>;COUNT <steps> after their main element.
// - ACTION StopTest (KEY Esc) ends a running test or sequence with the status Aborted.
// - With ACTIONS 1 (BLACKBOX ON) each wait also sends ST;ACTIONS (<the actions possible now>). The other options (passwords,
//   SAVE_TO_MO, INTERMEDIATE_RESULTS, MEASURING_*, CONFIGURATOR_LOCATION) are taken and not used: results are always sent.
// - Errors, "Error <number> (<text>)": 1 a command, key or step it does not know; 2 an unknown test; 3 an unknown auto
//   sequence; 4 not possible now (a test already runs, or nothing waits for this action or answer); 5 the mode is off.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace InstrumentStandIn;

internal sealed class BlackBoxMode
{
    private static readonly string[] Names = { "BLACKBOX", "STATUS", "RESET", "WAKEUP", "HELP", "KEY", "ACTION", "MSG", "ST", "AT", "IS" };
    private static readonly string[] Keys = { "Enter", "Esc", "Option", "Up", "Down", "Left", "Right" };
    private const string Values = "Pass,Fail";

    private readonly Instrument instrument;
    private bool enabled;
    private bool sendActions;
    private Run run;

    // A running single test (Steps null) or auto sequence, and what it waits for.
    private sealed class Run
    {
        public List<string> Steps;
        public int Next;
        public bool StepInfo;
        public string Waiting; // Touch, Pause, Decision, Message, Inspection or null
        public DateTime? PauseEnd;
        public string Message;
        public string InspectionStatus;
        public bool Failed;
        public List<Element> Test;
    }

    private sealed record Element(string Primary, string Alternate, string Detail);

    public BlackBoxMode(Instrument instrument)
    {
        this.instrument = instrument;
    }

    public static bool Owns(string request) => Names.Contains(Parse(request)[0].Primary);

    public List<string> Handle(string request)
    {
        var elements = Parse(request);
        var first = elements[0];
        var r = new List<string>();
        if (!enabled && first.Primary != "BLACKBOX" && first.Primary != "STATUS")
            return Error(5, "BlackBox is off");
        switch (first.Primary)
        {
            case "BLACKBOX":
                enabled = first.Alternate == "ON";
                sendActions = enabled && elements.Any(e => e.Primary == "ACTIONS" && e.Alternate == "1");
                run = null;
                r.Add(Replies.BlackBoxAck);
                break;
            case "RESET":
                run = null;
                r.Add(Replies.BlackBoxAck);
                break;
            case "STATUS":
                r.Add("Status;Result (" + (enabled ? "Passed" : "Failed") + ")");
                break;
            case "WAKEUP":
                break;
            case "HELP":
                r.Add(first.Alternate == "keys" ? "HELP;# (" + string.Join(",", Keys) + ")" : List("HELP;*", Actions()));
                break;
            case "KEY":
                if (!Keys.Contains(first.Detail))
                    return Error(1, "Unknown key");
                if (first.Detail == "Enter" && run?.Waiting is "Touch" or "Pause" or "Decision")
                    return Act(run.Waiting == "Touch" ? "StartTest" : "Proceed");
                if (first.Detail == "Esc" && run != null)
                    return Act(run.Waiting == "Touch" ? "Break" : "StopTest");
                break;
            case "ACTION":
                return Act(first.Detail);
            case "MSG":
                if (run?.Waiting != "Message" || run.Message != first.Alternate)
                    return Error(4, "No such message");
                run.Waiting = null;
                Continue(r);
                break;
            case "IS":
                if (run?.Waiting != "Inspection")
                    return Error(4, "No inspection");
                var general = elements.FirstOrDefault(e => e.Primary == "GENERAL_STATUS");
                if (general != null)
                    run.InspectionStatus = general.Detail;
                break;
            case "ST":
                if (run != null)
                    return Error(4, "A test is running");
                if (elements.Count < 2 || elements[1].Primary != "START")
                    return Error(1, "Unknown command");
                if (!instrument.Measurements.ContainsKey(elements[1].Alternate ?? string.Empty))
                    return Error(2, "Unknown test " + elements[1].Alternate);
                run = new Run { Test = elements };
                if (elements.Any(e => e.Primary == "TOUCH_TEST" && e.Alternate == "1"))
                {
                    r.Add("ST;START " + elements[1].Alternate);
                    r.Add("ST;TOUCH_TEST (Required)");
                    Wait(r, "Touch");
                }
                else
                    Measure(r, elements, true);
                break;
            case "AT":
                if (run != null)
                    return Error(4, "A test is running");
                var name = elements.Count > 1 && elements[1].Primary == "START" ? elements[1].Detail : null;
                var file = name == null || name.IndexOfAny(new[] { '/', '\\' }) >= 0 || name.StartsWith('.') ? null : Path.Combine(instrument.Store, "sequences", name + ".txt");
                if (file == null || !File.Exists(file))
                    return Error(3, "Unknown auto sequence");
                run = new Run
                {
                    Steps = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')).ToList(),
                    StepInfo = elements.Any(e => e.Primary == "STEP_INFO" && e.Alternate == "1"),
                };
                r.Add("AT;START");
                Continue(r);
                break;
        }
        return r;
    }

    // The lines a timed pause sends once its time is up (the session asks about twice a second).
    public List<string> Tick()
    {
        var r = new List<string>();
        if (run?.Waiting == "Pause" && run.PauseEnd <= DateTime.UtcNow)
        {
            run.Waiting = null;
            Continue(r);
        }
        return r;
    }

    private List<string> Act(string action)
    {
        var r = new List<string>();
        if (run == null || !Actions().Contains(action))
            return Error(4, "Action not possible: " + action);
        if (action == "StopTest" && run.Waiting == "Inspection" && run.InspectionStatus != null)
        {
            run.Failed |= run.InspectionStatus.StartsWith("Fail");
            r.Add("IS;END" + Info(run.Next));
            run.Waiting = null;
            Continue(r);
        }
        else if (action == "StopTest" || action == "Break")
        {
            if (run.Steps == null)
                r.AddRange(new[] { "ST;STATUS (Aborted)", "ST;END" });
            else
                r.AddRange(new[] { "AT;STATUS (Aborted)", "AT;END" });
            run = null;
        }
        else if (action == "StartTest")
        {
            r.Add("ST;TOUCH_TEST (Passed)");
            Measure(r, run.Test, false);
        }
        else
        {
            if (action == "Repeat")
                run.Next = Math.Max(0, run.Next - 2);
            else if (action == "Skip")
                run.Next++;
            else if (action == "End")
                run.Next = run.Steps.Count;
            run.Waiting = null;
            Continue(r);
        }
        return r;
    }

    // The actions possible in the current wait.
    private List<string> Actions() => run?.Waiting switch
    {
        "Touch" => new List<string> { "StartTest", "Break" },
        "Pause" => new List<string> { "Proceed", "StopTest" },
        "Decision" => new List<string> { "Proceed", "Repeat", "Skip", "End", "StopTest" },
        null => new List<string>(),
        _ => new List<string> { "StopTest" },
    };

    private void Wait(List<string> r, string what)
    {
        run.Waiting = what;
        if (sendActions)
            r.Add(List("ST;ACTIONS", Actions()));
    }

    // Runs a measurement (ST;START <id>;PARAMETER <id> (<value>)...) and ends a single test; in a sequence, adds the step info.
    private void Measure(List<string> r, List<Element> test, bool withStart)
    {
        var step = run.Steps == null ? string.Empty : Info(run.Next);
        var id = test[1].Alternate;
        var parameters = test.Where(e => e.Primary == "PARAMETER").ToList();
        var sum = parameters.Sum(p => double.TryParse((p.Detail ?? string.Empty).Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0);
        var status = sum > 0 ? "Passed" : "Failed";
        if (withStart)
            r.Add("ST;START " + id + step);
        r.AddRange(parameters.Select(p => "ST;PARAMETER " + p.Alternate + " (" + p.Detail + ")" + step));
        r.AddRange(instrument.Measurements[id].Select(result => "ST;RESULT " + result + " (" + sum.ToString(CultureInfo.InvariantCulture) + ");STATUS (" + status + ")" + step));
        r.Add("ST;STATUS (" + status + ")" + step);
        r.Add("ST;END" + step);
        if (run.Steps == null)
            run = null;
        else
            run.Failed |= status == "Failed";
    }

    // Runs the sequence's steps from the next one until one waits for the host or the sequence ends.
    private void Continue(List<string> r)
    {
        if (run.Steps == null)
            return;
        while (run.Next < run.Steps.Count)
        {
            var words = run.Steps[run.Next++].Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : string.Empty;
            var step = Info(run.Next);
            switch (words[0])
            {
                case "TEST":
                    var test = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (test.Length == 0 || !instrument.Measurements.ContainsKey(test[0]))
                    {
                        r.AddRange(Error(2, "Unknown test in step " + run.Next));
                        break;
                    }
                    var elements = new List<Element> { new Element("ST", null, null), new Element("START", test[0], null) };
                    elements.AddRange(test.Skip(1).Select(p => p.Split('=', 2)).Where(p => p.Length == 2).Select(p => new Element("PARAMETER", p[0], p[1])));
                    Measure(r, elements, true);
                    break;
                case "PAUSE":
                    var pause = rest.Split(' ', 3);
                    var seconds = pause.Length > 1 && int.TryParse(pause[1], out var s) ? s : 0;
                    r.Add("AT;PAUSE;TYPE (" + pause[0] + ");DURATION (" + (seconds > 0 ? "PT" + seconds + "S" : "Pinfinite") + ");TEXT (" + (pause.Length > 2 ? pause[2] : string.Empty) + ")");
                    run.PauseEnd = seconds > 0 ? DateTime.UtcNow.AddSeconds(seconds) : null;
                    Wait(r, "Pause");
                    return;
                case "DECISION":
                    r.Add("AT;STEP_END_DECISION");
                    Wait(r, "Decision");
                    return;
                case "MESSAGE":
                    var message = rest.Split(' ', 2);
                    var text = message.Length > 1 ? message[1] : string.Empty;
                    run.Message = run.Next.ToString(CultureInfo.InvariantCulture);
                    r.Add("MSG " + run.Message + ";" + message[0] + (message[0] == "CUSTOM" ? " (" : " " + run.Message + " (") + text + ")");
                    Wait(r, "Message");
                    return;
                case "INSPECTION":
                    var colon = rest.IndexOf(':');
                    var root = "I" + run.Next;
                    r.Add("IS;START;UNIQUE_ID (" + root + ")" + step);
                    r.Add("IS;NAME (" + (colon < 0 ? rest : rest.Substring(0, colon)).Trim() + ");CAPTION (" + Values + ")" + step);
                    var items = colon < 0 ? new string[0] : rest.Substring(colon + 1).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    for (var i = 0; i < items.Length; i++)
                        r.Add("IS;CHECK_BOX;ID (" + root + "." + (i + 1) + ");PARENT_ID (" + root + ");NAME (" + items[i] + ");CAPTION (" + items[i] + ");STATUS_VALUES (" + Values + ")" + step);
                    r.Add("IS;END_DEFINITION" + step);
                    run.InspectionStatus = null;
                    Wait(r, "Inspection");
                    return;
                case "APPLIANCE":
                    var appliance = rest.Split(' ');
                    if (appliance.Length == 3)
                        r.Add("AT;APPLIANCE_INFO;TSN (" + appliance[0] + ");VERSION (" + appliance[1] + ");PLAID (" + appliance[2] + ")");
                    else
                        r.AddRange(Error(1, "Bad step " + run.Next));
                    break;
                default:
                    r.AddRange(Error(1, "Bad step " + run.Next));
                    break;
            }
        }
        r.Add("AT;STATUS (" + (run.Failed ? "Failed" : "Passed") + ")");
        r.Add("AT;END");
        run = null;
    }

    // The step info after a line's main element: the step's number (from 1) and the number of steps.
    private string Info(int step) => run.StepInfo ? ";AT_STEP " + step + ";COUNT " + run.Steps.Count : string.Empty;

    private static string List(string head, List<string> items) => items.Count == 0 ? head : head + " (" + string.Join(",", items) + ")";

    private static List<string> Error(int number, string text) => new List<string> { Replies.BlackBoxError + " " + number + " (" + text + ")" };

    // The elements of a line, split at the ';' outside parentheses.
    private static List<Element> Parse(string line)
    {
        var elements = new List<Element>();
        int depth = 0, start = 0;
        for (var i = 0; i <= line.Length; i++)
        {
            var c = i < line.Length ? line[i] : ';';
            depth += c == '(' ? 1 : c == ')' && depth > 0 ? -1 : 0;
            if (c != ';' || depth > 0)
                continue;
            var text = line.Substring(start, i - start).Trim();
            start = i + 1;
            string detail = null;
            var open = text.IndexOf('(');
            if (open >= 0 && text.EndsWith(')'))
            {
                detail = text.Substring(open + 1, text.Length - open - 2);
                text = text.Substring(0, open).Trim();
            }
            var words = text.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length > 0 || detail != null)
                elements.Add(new Element(words.Length > 0 ? words[0] : string.Empty, words.Length > 1 ? words[1] : null, detail));
        }
        if (elements.Count == 0)
            elements.Add(new Element(string.Empty, null, null));
        return elements;
    }
}
