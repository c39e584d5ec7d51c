// Instrument stand-in: one connection from a host. The device end runs 005's own IppConnection over the accepted
// TCP connection: it answers the handshake (control packages 1 -> 2, 3), acknowledges every S package and splits
// the byte stream into textual lines and IPP packages. Textual lines are answered by TextCommands, S packages by
// IppCommands or, for the BlackBox commands, BlackBoxMode (in the IPP mode only), with S packages from the device
// address to the host's address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using Ion.Sdk.Ipp;

namespace InstrumentStandIn;

internal sealed class Session
{
    private readonly TcpClient client;
    private readonly Instrument instrument;

    public Session(TcpClient client, Instrument instrument)
    {
        this.client = client;
        this.instrument = instrument;
    }

    public void Run()
    {
        var link = new TcpIppLink(client);
        using var connection = new IppConnection(link, 2000, 500, 3);
        using var ipp = new IppCommands(instrument);
        var text = new TextCommands(instrument);
        var blackBox = new BlackBoxMode(instrument);
        StandardIppPackage last = null;
        try
        {
            connection.Open();
            while (!link.IsClosed)
            {
                // Lines the BlackBox mode sends unasked (a timed pause that ends), to the host of the last S package.
                List<string> replies;
                lock (instrument)
                    replies = blackBox.Tick();
                foreach (var line in replies)
                    connection.SendPackage(IppPackageHelper.CreateStandardPackage(line, DataIppPackage.Encoding.Utf8, last.ToDevice, last.FromDevice));
                if (connection.ReceivePackage(out var package, 500) != IppConnection.ReceiveResult.Ok)
                    continue;
                var content = (package.GetContent() ?? new List<byte>()).ToArray();
                if (package is TextualIppPackage)
                {
                    lock (instrument)
                        replies = text.Handle(text.Encoding.GetString(content).Trim());
                    foreach (var line in replies)
                        connection.SendPackage(new TextualIppPackage(line, text.Encoding));
                }
                else if (package is StandardIppPackage request && instrument.Mode == "ipp")
                {
                    last = request;
                    var command = IppPackageHelper.ConvertByteListToText(content).Trim();
                    lock (instrument)
                        replies = BlackBoxMode.Owns(command) ? blackBox.Handle(command) : ipp.Handle(command);
                    foreach (var line in replies)
                        if (connection.SendPackage(IppPackageHelper.CreateStandardPackage(line, DataIppPackage.Encoding.Utf8, request.ToDevice, request.FromDevice)) != IppConnection.SendResult.Ok)
                            break;
                }
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("session ended: " + e.Message);
        }
    }
}
