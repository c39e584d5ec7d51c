// Instrument stand-in: the device end of the link, an IIppLink (005) over a TCP connection the stand-in accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Ion.Sdk.Ipp;

namespace InstrumentStandIn;

internal sealed class TcpIppLink : IIppLink
{
    private readonly TcpClient client;
    private readonly List<byte> received = new List<byte>();
    private volatile bool closed;

    public TcpIppLink(TcpClient client)
    {
        this.client = client;
        client.NoDelay = true;
    }

    public event EventHandler DataReceived;

    public bool IsClosed => closed;

    public int BytesToRead
    {
        get { lock (received) return received.Count; }
    }

    public void Open() => new Thread(ReadLoop) { IsBackground = true }.Start();

    private void ReadLoop()
    {
        var buffer = new byte[8192];
        try
        {
            int count;
            while ((count = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
            {
                // The host's link writes with Nagle on, so its next command waits for this side's TCP ack: ack at
                // once (TCP_QUICKACK) rather than after the delayed-ack pause of about 40 ms per command.
                if (OperatingSystem.IsLinux())
                    client.Client.SetRawSocketOption(6, 12, BitConverter.GetBytes(1));
                lock (received)
                    received.AddRange(new ArraySegment<byte>(buffer, 0, count));
                DataReceived?.Invoke(null, EventArgs.Empty);
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        catch (InvalidOperationException) { }
        closed = true;
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        lock (received)
        {
            count = Math.Min(count, received.Count);
            received.CopyTo(0, buffer, offset, count);
            received.RemoveRange(0, count);
            return count;
        }
    }

    public void Write(byte[] buffer, int offset, int count) => client.GetStream().Write(buffer, offset, count);

    public int GetRecommendedReadBufferSize(int suggestedSize) => suggestedSize;

    public int GetRecommendedWriteBufferSize(int suggestedSize) => suggestedSize;

    public void Close()
    {
        closed = true;
        client.Close();
    }

    public void Dispose() => Close();
}
