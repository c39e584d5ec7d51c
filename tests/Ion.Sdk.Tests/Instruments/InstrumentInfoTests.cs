/*
 * Tests opening an Ethernet channel and reading instrument info, and that a failed open closes its
 * TCP connection.
 */
using Ion.Sdk.Ici;
using Xunit;

namespace Ion.Sdk.Tests.Instruments;

public class InstrumentInfoTests
{
    [Fact]
    public async Task OpensAnIppChannelAndReadsTheInfo()
    {
        // The StandIn runs in ipp mode with the given raw properties, so the channel must come out
        // as an IppInstrumentChannel.
        using var standIn = new StandIn("""{"mode":"ipp","properties":{"20":"SIM-1","13":"7.18.1700","4":"2.1.7","21":"SIMCODE"}}""");
        using var channel = await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);
        Assert.IsType<Ion.Sdk.Ici.Communication.Ipp.IppInstrumentChannel>(channel.Channel);
        var info = await channel.GetInstrumentInfo();
        Assert.Contains(info.GetAllRawProperties(), p => p.Key == 20 && p.Value == "SIM-1");
        Assert.True(await channel.IsOnline());
    }

    [Fact]
    public async Task AChannelThatCannotReadTheInfoClosesItsConnection()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        // Accepting starts before OpenAsync so the channel's connection is taken; the listener
        // never answers, so reading the info fails.
        var accepted = listener.AcceptTcpClientAsync();
        await Assert.ThrowsAsync<CommunicationChannelCreationException>(() => Channel.Ethernet.OpenAsync("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port, 200, 200, 1));
        using var peer = await accepted;
        listener.Stop();
        var stream = peer.GetStream();
        stream.ReadTimeout = 3000;
        // Reading until Read returns 0 proves the channel closed its side; a connection left open
        // would hit the 3 s read timeout and fail the test.
        while (stream.Read(new byte[64]) > 0) { }
    }
}
