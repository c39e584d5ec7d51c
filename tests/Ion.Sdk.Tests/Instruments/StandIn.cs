using System.Diagnostics;

namespace Ion.Sdk.Tests.Instruments;

// Starts the instrument stand-in (stubs/InstrumentStandIn, copied beside the tests) for one test, on a free loopback
// port, with a store folder of its own that holds the configuration given.
internal sealed class StandIn : IDisposable
{
    private readonly Process process;

    public StandIn(string configurationJson, params string[] settings)
    {
        Store = Directory.CreateTempSubdirectory("standin").FullName;
        File.WriteAllText(Path.Combine(Store, "instrument.json"), configurationJson);
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "InstrumentStandIn.dll"));
        start.ArgumentList.Add("0");
        start.ArgumentList.Add(Store);
        foreach (var setting in settings)
            start.ArgumentList.Add(setting);
        process = Process.Start(start);
        Port = int.Parse(process.StandardOutput.ReadLine());
    }

    public string Store { get; }

    public int Port { get; }

    // A path of the instrument's own file store ('\'-separated, below __MOS__) on this machine.
    public string StorePath(string instrumentPath) =>
        Path.Combine(new[] { Store }.Concat(instrumentPath.TrimStart('.', '\\').Split('\\')).ToArray());

    public void Dispose()
    {
        process.StandardInput.Close();
        if (!process.WaitForExit(3000))
            process.Kill();
        Directory.Delete(Store, true);
    }
}
