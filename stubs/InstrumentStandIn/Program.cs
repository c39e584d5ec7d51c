// Instrument stand-in: a plain console program in place of the instrument, which is a device. It listens on
// 127.0.0.1 and answers the textual and IPP framings the SDK's channel speaks, from its own state (Instrument.cs).
// Usage: InstrumentStandIn <port> <store-folder> [<property id>=<value> ...]
// Port 0 picks a free port. The first line on stdout is the port it listens on. It runs until it is killed or its
// standard input closes. Its mode ("mode" in <store>/instrument.json) is "ipp" or "text" (an older family).
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace InstrumentStandIn;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out var port))
        {
            Console.Error.WriteLine("usage: InstrumentStandIn <port> <store-folder> [<property id>=<value> ...]");
            return 2;
        }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var instrument = Instrument.Load(args[1], args.Skip(2));
        if (instrument.Mode != "ipp" && instrument.Mode != "text")
        {
            Console.Error.WriteLine("mode not supported: " + instrument.Mode);
            return 2;
        }
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
        Console.Out.Flush();
        new Thread(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(new Session(client, instrument).Run) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        while (Console.In.ReadLine() != null)
        {
        }
        return 0;
    }
}
