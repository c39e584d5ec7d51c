/*
 * Runs Ubasic scripts through Interpreter: a script is loaded, then run either synchronously or
 * asynchronously, and the value of the last assignment it executes comes back from the run.
 * Commands that reach outside the script go to a BasicInterlayer. Here that interlayer is a
 * recorder that logs each call as Name(args) in order and returns fixed numbers, so a test can
 * check both the result and the calls. Load must come before Run. The tests cover arithmetic,
 * comparison and logic, loops and branches, functions with local scope, arrays, and the exceptions
 * raised for bad scripts, missing files and a run with nothing loaded.
 */
using Ion.Sdk.Ubasic;
using Xunit;

namespace Ion.Sdk.Tests.Ubasic;

// Interpreter.Load + Run/RunAsync with a small interlayer that records the calls the commands make.
public class InterpreterTests
{
    /// <summary>
    /// Fixed answers: FunctionId is 7, InstrumentId is 3, every Compare variant returns 1 and
    /// ResultStatusGet returns 0. The expected values below rest on these, such as the 7 subtracted
    /// in Script_computes_value.
    /// </summary>
    private sealed class RecordingInterlayer : BasicInterlayer
    {
        /// <summary>
        /// Each entry is the method name with its arguments joined by commas, for example
        /// Divide(R,N,D). Async variants log under their Async name, so a test can tell which path
        /// ran.
        /// </summary>
        public readonly List<string> Calls = new();

        private void Log(string name, params object[] args) => Calls.Add(name + "(" + string.Join(",", args) + ")");
        /// <summary>
        /// Logs at once and returns an already finished task.
        /// </summary>
        private Task LogAsync(string name, params object[] args) { Log(name, args); return Task.CompletedTask; }

        public override int FunctionId() => 7;
        public override int InstrumentId() => 3;
        public override int Compare(string a, string b, string c) { Log(nameof(Compare), a, b, c); return 1; }
        public override Task<int> CompareAsync(string a, string b, string c) { Log(nameof(CompareAsync), a, b, c); return Task.FromResult(1); }
        public override int ComparePercent(string a, string b, string c) { Log(nameof(ComparePercent), a, b, c); return 1; }
        public override Task<int> ComparePercentAsync(string a, string b, string c) { Log(nameof(ComparePercentAsync), a, b, c); return Task.FromResult(1); }
        public override void SetAvailable(string a) => Log(nameof(SetAvailable), a);
        public override void SetNotAvailable(string a) => Log(nameof(SetNotAvailable), a);
        public override void MemberSet(string a, string b) => Log(nameof(MemberSet), a, b);
        public override Task MemberSetAsync(string a, string b) => LogAsync(nameof(MemberSetAsync), a, b);
        public override void GlobalStatusSet(int a) => Log(nameof(GlobalStatusSet), a);
        public override Task GlobalStatusSetAsync(int a) => LogAsync(nameof(GlobalStatusSetAsync), a);
        public override void ResultStatusSet(string a, int b) => Log(nameof(ResultStatusSet), a, b);
        public override int ResultStatusGet(string a) => 0;
        public override void Multiply(string a, string b, string c) => Log(nameof(Multiply), a, b, c);
        public override Task MultiplyAsync(string a, string b, string c) => LogAsync(nameof(MultiplyAsync), a, b, c);
        public override void Divide(string a, string b, string c) => Log(nameof(Divide), a, b, c);
        public override Task DivideAsync(string a, string b, string c) => LogAsync(nameof(DivideAsync), a, b, c);
        public override void CalculateSum(string a, string b, string c) => Log(nameof(CalculateSum), a, b, c);
        public override Task CalculateSumAsync(string a, string b, string c) => LogAsync(nameof(CalculateSumAsync), a, b, c);
        public override void MemberAttributeSetAvaliable(string a, string b) => Log(nameof(MemberAttributeSetAvaliable), a, b);
        public override Task MemberAttributeSetAvaliableAsync(string a, string b) => LogAsync(nameof(MemberAttributeSetAvaliableAsync), a, b);
        public override void MemberAttributeSetNotAvaliable(string a, string b) => Log(nameof(MemberAttributeSetNotAvaliable), a, b);
        public override Task MemberAttributeSetNotAvaliableAsync(string a, string b) => LogAsync(nameof(MemberAttributeSetNotAvaliableAsync), a, b);
        public override void HardCodedRepairRv() => Log(nameof(HardCodedRepairRv));
        public override void TableValue(string a, string b, string c, string d) => Log(nameof(TableValue), a, b, c, d);
        public override Task TableValueAsync(string a, string b, string c, string d) => LogAsync(nameof(TableValueAsync), a, b, c, d);
        public override int ComparePercentLoHi(string a, string b, string c, string d) { Log(nameof(ComparePercentLoHi), a, b, c, d); return 1; }
        public override Task<int> ComparePercentLoHiAsync(string a, string b, string c, string d) { Log(nameof(ComparePercentLoHiAsync), a, b, c, d); return Task.FromResult(1); }
        public override void ResultLimitLink(string a, string b) => Log(nameof(ResultLimitLink), a, b);
        public override void ResultLimitUnLink(string a, string b) => Log(nameof(ResultLimitUnLink), a, b);
        public override void Print(object a) => Log(nameof(Print), a);
        public override void PrintLine(object a) => Log(nameof(PrintLine), a);
    }

    private static object Run(string script, bool async = false, RecordingInterlayer interlayer = null)
    {
        // A fresh interlayer is made unless the test passes one in so it can read Calls
        // afterwards.
        var interpreter = new Interpreter(interlayer ?? new RecordingInterlayer());
        interpreter.Load(script);
        // The async path blocks on RunAsync, so both theory rows get their result back the same
        // way.
        return async ? interpreter.RunAsync().GetAwaiter().GetResult() : interpreter.Run();
    }

    // The job: a formula with a loop, a user function, an array and a built-in call computes a value.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Script_computes_value(bool async)
    {
        // total becomes 1+4+9+16 = 30, and twice(30) yields 60, which parts[1] takes. Subtracting
        // Fid(), the interlayer's FunctionId of 7, gives 53.
        const string script = """
            # sum of squares, doubled, less the function id
            total = 0
            n = 1
            while n <= 4
              total = total + n * n
              n = n + 1
            die
            i twice(a)
              r = a * 2
            back
            parts = [total, 0]
            parts[1] = twice(parts[0])
            result = parts[1] - Fid()
            """;
        // TrimEnd drops the trailing whitespace so the script ends right at its last token.
        Assert.Equal(53, Run(script.TrimEnd(), async));
    }

    /// <summary>
    /// Each row's result is the value of x, its last assignment. / truncates (7 / 2 is 3), + with a
    /// string concatenates, and comparisons give bool. In 9 - -2 * 3 the right side is -6, and 9 -
    /// -6 is 15.
    /// </summary>
    [Theory]
    [InlineData("x = 1 + 2 * 3", 7)]
    [InlineData("x = (1 + 2) * 3", 9)]
    [InlineData("x = 9 - -2 * 3", 15)]
    [InlineData("x = 7 / 2", 3)]
    [InlineData("x = \"ab\" + 1", "ab1")]
    [InlineData("x = 2 >= 3", false)]
    [InlineData("x = 2 != 3", true)]
    [InlineData("x = !(1 < 2)", false)]
    [InlineData("y = 5\nx = y", 5)]          // single-character token at the very end of the script
    [InlineData("a = [4, 5, 6]\nx = SizeOf(a)", 3)]
    public void Expressions_follow_precedence_and_types(string script, object expected)
    {
        Assert.Equal(expected, Run(script));
    }

    /// <summary>
    /// In the fourth row a &lt; b is false, so the and pair is false, and x is 1 only because the
    /// or is applied after the and. Grouping b &lt; 10 or a == 0 first would give false and true,
    /// which is false. In the row that starts with n = 5 the loop body never runs.
    /// </summary>
    [Theory]
    [InlineData("if 1 > 2 than\n x = 1\notherwise\n x = 2\nend", 2)]
    [InlineData("if 2 > 1 than\n x = 1\notherwise\n x = 2\nend", 1)]
    [InlineData("a = 1\nb = 2\nif a < b and b < 10 than\n x = 1\notherwise\n x = 2\nend", 1)]
    [InlineData("a = 0\nb = 0\nif a < b and b < 10 or a == 0 than\n x = 1\notherwise\n x = 2\nend", 1)]
    [InlineData("n = 0\nwhile n < 3\n n = n + 1\ndie\nx = n", 3)]
    [InlineData("n = 5\nwhile n < 3\n n = n + 1\ndie\nx = n", 5)]
    [InlineData("if 2 > 1 than\n x = 1", 1)]              // the script ends inside the branch
    public void Branches_and_loops_follow_their_condition(string script, int expected)
    {
        Assert.Equal(expected, Run(script));
    }

    [Fact]
    public void Function_call_binds_parameters_in_its_own_scope()
    {
        // q inside g is local: the global q keeps its value once the call returns.
        Assert.Equal(1, Run("i g(a, b)\n q = a - b\nback\nq = 1\nz = g(5, 2)\nx = q"));
    }

    [Theory]
    [InlineData(false, "Divide(R,N,D)", "CalculateSum(R,E1,E2)", "Compare(A,B,C)", "ComparePercentLoHi(A,B,C,D)")]
    [InlineData(true, "DivideAsync(R,N,D)", "CalculateSumAsync(R,E1,E2)", "CompareAsync(A,B,C)", "ComparePercentLoHiAsync(A,B,C,D)")]
    public void Commands_hand_their_declared_parameters_to_the_interlayer_in_its_order(bool async, params string[] expected)
    {
        // The script lists the result argument last, yet each interlayer call receives it first:
        // Divide("N", "D", "R") arrives as Divide(R,N,D). ke and bk reach Compare and
        // ComparePercentLoHi.
        var interlayer = new RecordingInterlayer();
        Run("""
            Divide("N", "D", "R")
            CalculateSum("E1", "E2", "R")
            ke("A", "B", "C")
            bk("A", "B", "C", "D")
            """, async, interlayer);
        // Comparing the whole list also shows that no other interlayer call is made and that the
        // calls keep the script's order.
        Assert.Equal(expected, interlayer.Calls);
    }

    // The parser reads to the end of a script that ends inside an array.
    [Fact]
    public void An_array_that_the_script_ends_inside_keeps_its_values()
    {
        // Runs on a worker thread with a ten-second wait, so a parser that never reaches the end
        // fails the test instead of hanging it.
        var run = Task.Run(() => Run("a = [4, 5"));
        Assert.True(run.Wait(TimeSpan.FromSeconds(10)));
        // The array's value is a List<object> holding the two values read before the script ends.
        Assert.Equal(new object[] { 4, 5 }, Assert.IsType<List<object>>(run.Result));
    }

    [Fact]
    public void Errors_surface_as_exceptions()
    {
        // A bare expression on the second line is rejected, and the message counts lines from 1.
        var ex = Assert.Throws<Interpreter.UnknownLanguageConstructException>(() => Run("x = 1\n x + 1"));
        Assert.Contains("Line 2", ex.Message);
        Assert.Throws<Interpreter.UnknownLanguageConstructException>(() => Run("x = 1.5"));     // a character no token reads
        // Reading a variable that was never assigned raises ArgumentException.
        Assert.Throws<ArgumentException>(() => Run("x = y"));
        // The path is a fresh GUID name in the temp folder, so no such file exists.
        Assert.Throws<FileNotFoundException>(() => new Interpreter(new RecordingInterlayer()).LoadFromFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bas")));
        // Run with nothing loaded raises InvalidOperationException, so Load or LoadFromFile must
        // come first.
        Assert.Throws<InvalidOperationException>(() => new Interpreter(new RecordingInterlayer()).Run());
    }
}
