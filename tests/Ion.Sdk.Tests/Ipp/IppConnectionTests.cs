using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Ion.Sdk.Ipp;
using Xunit;
using static Ion.Sdk.Ipp.IppConnection;

namespace Ion.Sdk.Tests.Ipp;

// IppConnection over EthernetIppLink against a plain TCP peer on 127.0.0.1 playing the instrument 'G'.
public class IppConnectionTests : IDisposable
{
    private sealed class Peer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, read back through Port.
        /// </summary>
        private readonly TcpListener listener = new(IPAddress.Loopback, 0);
        private TcpClient client;
        private NetworkStream stream;

        public Peer() => listener.Start();

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Accept()
        {
            client = listener.AcceptTcpClient();
            stream = client.GetStream();
            // Reads time out after 3 s, so a frame that never comes throws instead of hanging the
            // test.
            stream.ReadTimeout = 3000;
        }

        public void Send(string s) => stream.Write(Encoding.ASCII.GetBytes(s));

        public void CloseClient() => client.Close();

        // Next IPP frame "~...^" or text line ending in CR.
        public string Next()
        {
            var sb = new StringBuilder();
            while (true)
            {
                int b = stream.ReadByte();
                // End of stream gives null, dropping any partly read frame.
                if (b < 0) return null;
                sb.Append((char)b);
                // The first character decides the end: a frame starting with '~' ends at '^',
                // anything else at a carriage return.
                if (sb[0] == '~' ? b == '^' : b == '\r') return sb.ToString();
            }
        }

        public void AnswerHandshake()
        {
            // Host frames carry 'p' before 'G' and peer frames 'G' before 'p'; the host sends A1,
            // the peer answers A2 and the host ends with A3.
            Assert.Equal("~CpG--N{A1}^", Next());
            Send("~CGp--N{A2}^");
            Assert.Equal("~CpG--N{A3}^", Next());
        }

        public void Dispose()
        {
            client?.Close();
            listener.Stop();
        }
    }

    private readonly Peer peer = new();
    private EthernetIppLink link;
    private IppConnection conn;

    private IppConnection Open(int sendTimeout = 500, int retries = 3)
    {
        link = new EthernetIppLink("127.0.0.1", peer.Port);
        // The third argument stays 500 in every test; only the send timeout and retry count vary.
        conn = new IppConnection(link, sendTimeout, 500, retries);
        // Open connects before Accept, because the already started listener queues the connection
        // and Accept blocks until one is there.
        conn.Open();
        peer.Accept();
        return conn;
    }

    private void Handshake()
    {
        var t = OnThread(peer.AnswerHandshake);
        Assert.Equal(SendResult.Ok, conn.SendHandShake('p', 'G', '-', '-'));
        // Waiting on the peer task rethrows its failed assertions here.
        t.Wait();
    }

    // The peer gets its own thread: a late thread-pool start under a busy suite outlasts the host's send timeout.
    private static Task OnThread(Action peerSide) => Task.Factory.StartNew(peerSide, TaskCreationOptions.LongRunning);

    private static Task<T> OnThread<T>(Func<T> peerSide) => Task.Factory.StartNew(peerSide, TaskCreationOptions.LongRunning);

    private static string Text(IIppPackage p) => IppPackageHelper.ConvertByteListToText(p.GetContent());

    public void Dispose()
    {
        conn?.Dispose();
        peer.Dispose();
    }

    [Fact]
    public void Handshake_Control123_BothWays()
    {
        Open();
        Assert.False(conn.IsConnected('G'));
        Handshake();
        Assert.True(conn.IsConnected('G'));

        peer.Send("~CGp--N{A1}^");
        Assert.Equal("~CpG--N{A2}^", peer.Next());
        // When the peer starts its own handshake, the host answers A2 and counts as not connected
        // until the peer's A3 arrives.
        Assert.True(SpinWait.SpinUntil(() => !conn.IsConnected('G'), 1000));
        peer.Send("~CGp--N{A3}^");
        Assert.True(SpinWait.SpinUntil(() => conn.IsConnected('G'), 1000));
    }

    [Fact]
    public async Task SendPackage_HandshakesThenGetsAck_IdsAlternate()
    {
        Open();
        var t = OnThread(() =>
        {
            peer.AnswerHandshake();
            // Each send returns Ok once the peer's acknowledgement with the same id arrives; ids
            // alternate 0, 1, 0 across packages.
            Assert.Equal("~SpG--0{Ahello}!5CA5^", peer.Next());
            peer.Send("~AGp--0O^");
            Assert.Equal("~SpG--1{Aworld}!AB82^", peer.Next());
            peer.Send("~AGp--1O^");
            // The braces of "{a}" go out as #7B and #7D; the checksum is not checked here.
            Assert.StartsWith("~SpG--0{A#7Ba#7D}!", peer.Next());
            peer.Send("~AGp--0O^");
        });
        Assert.Equal(SendResult.Ok, conn.SendPackage(IppPackageHelper.CreateStandardPackage("hello")));
        Assert.Equal(SendResult.Ok, conn.SendPackage(IppPackageHelper.CreateStandardPackage("world")));
        Assert.Equal(SendResult.Ok, conn.SendPackage(IppPackageHelper.CreateStandardPackage("{a}")));
        await t;
    }

    [Fact]
    public void ReceivePackage_AcksPeerPackages_DropsRepeatedId()
    {
        Open();
        Handshake();
        peer.Send("~SGp--0{Ahi}!3AC6^");
        Assert.Equal("~ApG--0O!A3E2^", peer.Next());
        // The resent package with id 0 is acknowledged again but not delivered twice: only "hi"
        // and "yo" come out, and a third receive times out after 100 ms.
        peer.Send("~SGp--0{Ahi}!3AC6^");
        Assert.Equal("~ApG--0O!A3E2^", peer.Next());
        peer.Send("~SGp--1{Ayo}!B574^");
        Assert.Equal("~ApG--1O!BA3A^", peer.Next());

        Assert.Equal(ReceiveResult.Ok, conn.ReceivePackage(out var first));
        Assert.IsType<StandardIppPackage>(first);
        Assert.Equal("hi", Text(first));
        Assert.Equal(ReceiveResult.Ok, conn.ReceivePackage(out var second));
        Assert.Equal("yo", Text(second));
        Assert.Equal(ReceiveResult.Timeout, conn.ReceivePackage(out _, 100));
    }

    [Fact]
    public async Task TextualLine_WaitsForAnswerLine()
    {
        Open();
        var t = OnThread(() =>
        {
            Assert.Equal("I\r", peer.Next());
            peer.Send("ION 1\r");
        });
        // The peer answers the textual line with "ION 1\r", which ReceivePackage then gives as a
        // TextualIppPackage without the carriage return.
        Assert.Equal(SendResult.Ok, conn.SendPackage(IppPackageHelper.CreateTextualPackage("I\r\n", true)));
        await t;
        Assert.Equal(ReceiveResult.Ok, conn.ReceivePackage(out var answer));
        Assert.IsType<TextualIppPackage>(answer);
        Assert.Equal("ION 1", Text(answer));
    }

    [Fact]
    public void Crc_WrongIsAnsweredN_MissingIsAnsweredLowerO()
    {
        Open();
        Handshake();
        peer.Send("~SGp--0{Ahi}!0000^");
        // A wrong checksum is answered with N and the package is dropped; a frame with no checksum
        // is answered with lowercase o and delivered.
        Assert.Equal("~ApG--0N!B26B^", peer.Next());
        Assert.Equal(ReceiveResult.Timeout, conn.ReceivePackage(out _, 100));

        peer.Send("~SGp--1{Ayo}^");
        Assert.Equal("~ApG--1o!9B38^", peer.Next());
        Assert.Equal(ReceiveResult.Ok, conn.ReceivePackage(out var p));
        Assert.Equal("yo", Text(p));
    }

    [Fact]
    public async Task SendPackage_NackAndSilence_RetriesSameIdThenTimesOut()
    {
        Open(sendTimeout: 400, retries: 3);
        var t = OnThread(() =>
        {
            peer.AnswerHandshake();
            // The first frame gets N and is resent; the peer ignores the resend, so the host sends
            // once more after its timeout, giving three identical frames for retries: 3.
            var frames = new List<string> { peer.Next() };
            peer.Send("~AGp--0N^");
            frames.Add(peer.Next());
            frames.Add(peer.Next());
            return frames;
        });
        Assert.Equal(SendResult.Timeout, conn.SendPackage(IppPackageHelper.CreateStandardPackage("x")));
        Assert.All(await t, f => Assert.Equal("~SpG--0{Ax}!818C^", f));
        // Once the retries run out, 'G' no longer counts as connected.
        Assert.False(conn.IsConnected('G'));
    }

    [Fact]
    public void PeerCloses_ReceiverStops_HandshakeTimesOut()
    {
        Open(sendTimeout: 100, retries: 1);
        peer.CloseClient();
        // The link's private receivingThread field is read by reflection so the test can wait for
        // that thread to end once the peer closes.
        var receiver = (Thread)typeof(EthernetIppLink)
            .GetField("receivingThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(link);
        Assert.True(receiver.Join(2000));
        // A send first needs a handshake, which gets no answer with the peer gone, so one try of
        // 100 ms ends in Timeout.
        Assert.Equal(SendResult.Timeout, conn.SendPackage(IppPackageHelper.CreateStandardPackage("x")));
    }

    // A subscriber closes the connection from inside its handler of a new package.
    [Fact]
    public void NewPackageHandler_ClosesTheConnection()
    {
        var c = Open();
        Handshake();
        // conn is cleared so the class's Dispose leaves c alone; the handler closes it.
        conn = null;
        var closed = new ManualResetEventSlim();
        c.NewIppPackage += (s, e) => { c.Close(); closed.Set(); };
        peer.Send("~SGp--0{Ahi}!3AC6^");
        Assert.True(closed.Wait(3000));
        // Close called inside the handler completes, and the connection then reports not open.
        Assert.False(c.IsOpen);
    }

    [Fact]
    public void Open_NoPeer_ThrowsUnableToOpen()
    {
        int port = peer.Port;
        // The listener is stopped first, so nothing accepts on the port.
        peer.Dispose();
        var c = new IppConnection(new EthernetIppLink("127.0.0.1", port), 100, 100, 1);
        Assert.Throws<UnableToOpenIppConnectionException>(() => c.Open());
        Assert.False(c.IsOpen);
    }
}
