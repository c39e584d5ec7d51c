// Update-repository stand-in: a small HTTP server in place of the firmware update repository, which can't be had.
// It serves the files of a folder (the manifests <folder>/firmware/<inventory code>/update.info, with the update and
// release-notes files beside them) to GET requests, whether they come straight or through a proxy
// ("GET http://host/path"), so the code reaches it with its own address when HTTP_PROXY points at this machine.
// Usage: UpdateRepositoryStandIn <port> <folder>
// Port 0 picks a free port. The first line on stdout is the port it listens on. It runs until it is killed or its
// standard input closes.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UpdateRepositoryStandIn;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length < 2 || !int.TryParse(args[0], out var port))
        {
            Console.Error.WriteLine("usage: UpdateRepositoryStandIn <port> <folder>");
            return 2;
        }
        var root = Path.GetFullPath(args[1]);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine(((IPEndPoint)listener.LocalEndpoint).Port);
        Console.Out.Flush();
        new Thread(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, root)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        while (Console.In.ReadLine() != null)
        {
        }
        return 0;
    }

    private static void Serve(TcpClient client, string root)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var request = (reader.ReadLine() ?? string.Empty).Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                var target = request.Length > 1 ? request[1] : "/";
                var path = Uri.TryCreate(target, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttp ? uri.AbsolutePath : target.Split('?')[0];
                var segments = Uri.UnescapeDataString(path).Split('/', StringSplitOptions.RemoveEmptyEntries);
                var file = Path.Combine(new[] { root }.Concat(segments).ToArray());
                var found = request[0] == "GET" && segments.All(s => s != ".." && s != ".") && File.Exists(file);
                var body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("not found");
                var head = $"HTTP/1.1 {(found ? "200 OK" : "404 Not Found")}\r\nContent-Type: application/octet-stream\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(head));
                stream.Write(body);
            }
            catch (IOException)
            {
            }
        }
    }
}
