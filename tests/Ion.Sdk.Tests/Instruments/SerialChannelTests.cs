/*
 * Opens a serial channel through a pseudo-terminal that socat links to the StandIn TCP port, and
 * reads the instrument info across it. Each test gets its own StandIn, socat process and temporary
 * folder from the constructor, and Dispose stops socat before removing the folder and the StandIn.
 */
using System.Diagnostics;
using Ion.Sdk.Ici;
using Xunit;

namespace Ion.Sdk.Tests.Instruments;

// Channel.Serial over a virtual serial port: socat joins a pty to the instrument stand-in's TCP port.
public sealed class SerialChannelTests : IDisposable
{
    private readonly StandIn standIn = new("""{"mode":"ipp","properties":{"20":"SIM-1","13":"7.18.1700","4":"2.1.7","21":"SIMCODE"}}""");
    private readonly string folder = Directory.CreateTempSubdirectory("ttyV").FullName;
    private readonly Process socat;

    public SerialChannelTests()
    {
        // The pty is linked at folder/ttyV0 in raw mode without echo, so bytes pass unchanged.
        socat = Process.Start("socat", $"pty,link={folder}/ttyV0,raw,echo=0 tcp:127.0.0.1:{standIn.Port}");
        // Polls every 20 ms for up to 5 seconds for socat to create the link; after that the
        // constructor goes on anyway.
        for (var wait = Stopwatch.StartNew(); !File.Exists($"{folder}/ttyV0") && wait.ElapsedMilliseconds < 5000;)
            Thread.Sleep(20);
    }

    [Fact]
    public async Task OpensAnIppChannelOverASerialPortAndReadsTheInfo()
    {
        using var channel = await Channel.Serial.OpenAsync($"{folder}/ttyV0", 115200, false, 3000, 3000, 2);
        var info = await channel.GetInstrumentInfo();
        Assert.Contains(info.GetAllRawProperties(), p => p.Key == 20 && p.Value == "SIM-1");
    }

    public void Dispose()
    {
        // socat is killed and awaited first, so it has let go of the link before the folder is
        // deleted.
        socat.Kill();
        socat.WaitForExit();
        socat.Dispose();
        Directory.Delete(folder, true);
        standIn.Dispose();
    }
}
