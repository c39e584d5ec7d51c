/*
 * Runs a framed, acknowledged packet protocol over an IIppLink. Bytes raised through the link's
 * DataReceived event are buffered by PackageParser, cut into acknowledge, control, standard and
 * textual packages, and dispatched on that event's thread. Control packages carry a three-step
 * "1"/"2"/"3" handshake that fills a per-device connection table, and other binary packages from a
 * device not yet marked connected are dropped. Standard packages are acknowledged, filtered for
 * repeats by an alternating packet id and queued for ReceivePackage and the NewIppPackage event.
 * SendPackage runs the handshake when needed; send then writes, waits on an AutoResetEvent set by
 * the receive path and retries up to the configured count. Open must precede sending or receiving,
 * and Close or Dispose detaches the handler and closes the link.
 */
namespace Ion.Sdk.Ipp
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Three kinds of thread meet here: callers of SendPackage, ReceivePackage, Open and Close; the
    /// thread that raises the link's DataReceived, which parses and answers incoming packages; and
    /// tasks started with Task.Factory.StartNew for handshakes. State they share is guarded by the
    /// lock fields below, and waits across threads go through the AutoResetEvent fields.
    /// </summary>
    internal class IppConnection : IDisposable
    {
        /// <summary>
        /// Signature of NewIppPackage, which is raised with EventArgs.Empty after a package is
        /// queued, so subscribers fetch the package itself through ReceivePackage.
        /// </summary>
        public delegate void NewIppPackageEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Outcome of ReceivePackage: Ok with a dequeued package, Timeout when the wait elapses or
        /// the signalled package was already taken, Connection_Closed when the connection is not
        /// open.
        /// </summary>
        public enum ReceiveResult
        {
            Ok,
            Timeout,
            Connection_Closed,
        }

        /// <summary>
        /// Outcome of SendPackage, send and SendHandShake; Timeout covers both waits that elapse
        /// and attempts used up by acknowledges carrying Not_Ok.
        /// </summary>
        public enum SendResult
        {
            Ok,
            Not_Ack,
            Timeout,
            Connection_Closed,
        }

        /// <summary>
        /// Acknowledge frame with a single status byte; ProcessReceivedStandardPackage builds one
        /// in answer to a package that demands it, and send waits for one through
        /// receivedAcknowledgePackageEvent.
        /// </summary>
        private class AcknowledgeIppPackage : BaseIppPackage
        {
            /// <summary>
            /// Ok and Ok_NoCrc both end the sender's retry loop in send; only Not_Ok makes it
            /// resend.
            /// </summary>
            public enum AckStatus
            {
                Ok,
                Ok_NoCrc,
                Not_Ok,
            }

            /// <summary>
            /// Matched against byte 1 of a frame in PackageParser.CreateIppPackage.
            /// </summary>
            public const char COMMAND = 'A';

            private AckStatus status;

            /// <summary>
            /// An acknowledge is never acknowledged in turn, so send writes it once and returns Ok
            /// without waiting and without touching LastSentPacketId.
            /// </summary>
            public override bool DemandAcknowledge
            {
                get
                {
                    return false;
                }
            }

            protected override byte[] AdditionalData
            {
                get
                {
                    // The status travels as one character produced by fromAckStatus.
                    return new byte[] { (byte)this.fromAckStatus(this.status) };
                }
            }

            protected override char Command
            {
                get
                {
                    return AcknowledgeIppPackage.COMMAND;
                }
            }

            protected override int MinPackageSize
            {
                get
                {
                    // One byte more than the base frame, for the status character; the parsing
                    // constructor rejects shorter input.
                    return base.MinPackageSize + 1;
                }
            }

            /// <summary>
            /// Package status
            /// </summary>
            public AckStatus Status
            {
                get
                {
                    return this.status;
                }
            }

            /// <summary>
            /// Inverse of toAckStatus; the same three characters are used in both directions.
            /// </summary>
            private char fromAckStatus(AckStatus value)
            {
                switch (value)
                {
                    case AckStatus.Ok:
                        return 'O';
                    case AckStatus.Ok_NoCrc:
                        return 'o';
                    case AckStatus.Not_Ok:
                        return 'N';
                    default:
                        throw new ArgumentException("Not supported Acknowledge package status");
                }
            }

            /// <summary>
            /// Gets the content of the package
            /// </summary>
            /// <returns>Content of the package or null of package has no content</returns>
            public override IList<byte> GetContent()
            {
                // An acknowledge carries only its status byte, so it exposes no content.
                return null;
            }

            /// <summary>
            /// An unknown character throws; CreateIppPackage catches that and the frame becomes
            /// null.
            /// </summary>
            private AckStatus toAckStatus(char value)
            {
                switch (value)
                {
                    case 'N':
                        return AckStatus.Not_Ok;
                    case 'O':
                        return AckStatus.Ok;
                    case 'o':
                        return AckStatus.Ok_NoCrc;
                    default:
                        throw new ArgumentException("Not supported char value");
                }
            }

            /// <summary>
            /// Instantiates a new Acknowledge package by specific device adresses and status
            /// </summary>
            /// <param name="fromDevice">
            /// <para>Identification of the source device which transmits the package</para>
            /// <para>Only one character is allowed. Allowed value from '0' to 'Z'</para>
            /// </param>
            /// <param name="toDevice">
            /// <para>Identification of the destination device which shall transmit the package</para>
            /// <para>Only one character is allowed. Allowed value from '0' to 'Z'</para>
            /// </param>
            /// <param name="srcPort">
            /// <para>Port of the source device which transmits the package</para>
            /// <para>Allowed value from '0' to '9'</para>
            /// </param>
            /// <param name="dstPort">
            /// <para>Port of the destination device which shall transmit the package</para>
            /// <para>Allowed value from '0' to '9'</para>
            /// </param>
            /// <param name="status">Result of the task</param>
            public AcknowledgeIppPackage(char fromDevice, char toDevice, char srcPort, char dstPort, AckStatus status)
                : base(fromDevice, toDevice, srcPort, dstPort)
            {
                // The packet id is not set here; ProcessReceivedStandardPackage copies it from the
                // package being acknowledged.
                this.status = status;
            }

            /// <summary>
            /// Instantiates a new Acknowledge package using bytes which represent package
            /// </summary>
            /// <param name="serializedPackage">
            /// <para>Serialized package</para>
            /// <para>Eg.: ^1IA^</para>
            /// </param>
            public AcknowledgeIppPackage(byte[] serializedPackage)
                : base(serializedPackage)
            {
                // Frames too short to hold the status byte are rejected before it is read below.
                if (serializedPackage.Length < this.MinPackageSize)
                {
                    throw new ParseException(serializedPackage);
                }

                // A corrupted acknowledge counts as Not_Ok without reading its status byte, which
                // makes the waiting send resend.
                if (this.CrcStatus == CrcStatusType.Invalid)
                {
                    this.status = AckStatus.Not_Ok;
                }
                else
                {
                    // The status character sits at offset 7 of the serialized frame.
                    this.status = this.toAckStatus((char)serializedPackage[7]);
                }
            }
        }

        /// <summary>
        /// Control frame whose UTF-8 text "1", "2" or "3" drives the handshake in
        /// ProcessReceivedControlPackage and SendHandShake; content and encoding handling come from
        /// DataIppPackage.
        /// </summary>
        private class ControlIppPackage : DataIppPackage
        {
            public const char COMMAND = 'C';

            protected override char Command
            {
                get
                {
                    return ControlIppPackage.COMMAND;
                }
            }

            public ControlIppPackage(char fromDevice, char toDevice, char srcPort, char dstPort, IList<byte> content, DataIppPackage.Encoding encoding)
                : base(fromDevice, toDevice, srcPort, dstPort, content, encoding)
            {
            }

            public ControlIppPackage(byte[] serializedPackage)
                : base(serializedPackage)
            {
            }
        }

        /// <summary>
        /// Accumulates raw link bytes and cuts them into packages: a binary frame runs from '~' to
        /// '^' and may be followed by one CR, while a textual package runs up to and including a
        /// run of TextualIppPackage.PossibleLineTerminators bytes. Bytes of an incomplete package
        /// stay buffered for the next Add and Parse.
        /// </summary>
        private class PackageParser
        {
            /// <summary>
            /// Result of TestAndCorrectInputData: which kind of package ParsePackage should cut
            /// next, or Nothing when no complete one is present yet.
            /// </summary>
            private enum TestOuput
            {
                Ipp,
                Txt,
                Nothing,
            }

            /// <summary>
            /// Scanner states: Idle until a '~' is seen, StartFound after it, and DetectedIpp or
            /// DetectedTxt once a '^' or a line terminator ends the scan.
            /// </summary>
            private enum TestState
            {
                Idle,
                StartFound,
                DetectedIpp,
                DetectedTxt,
            }

            /// <summary>
            /// Unparsed bytes in arrival order; Add and Parse work on it from DataReceiveHandler,
            /// and Open clears it through Reset.
            /// </summary>
            private List<byte> dataList;

            /// <summary>
            /// Create IIppPackage from serialized package
            /// </summary>
            /// <param name="serializedPackage">Serialized package array</param>
            /// <returns>IIppPackage if package is supported, null otherwise</returns>
            private IIppPackage CreateIppPackage(byte[] serializedPackage)
            {
                // Dispatches on the command character at offset 1. Any constructor exception, such
                // as from a too-short or unknown-status acknowledge, is swallowed so a bad frame
                // becomes null instead of escaping into DataReceiveHandler.
                char cmd;
                IIppPackage package = null;

                // Get type of the ippPackage
                cmd = (char)serializedPackage[1];

                switch (cmd)
                {
                    case 'S':
                        try
                        {
                            package = new StandardIppPackage(serializedPackage);
                        }
                        catch
                        {
                            package = null;
                        }

                        break;
                    case ControlIppPackage.COMMAND:
                        try
                        {
                            package = new IppConnection.ControlIppPackage(serializedPackage);
                        }
                        catch
                        {
                            package = null;
                        }

                        break;
                    case IppConnection.AcknowledgeIppPackage.COMMAND:
                        try
                        {
                            package = new IppConnection.AcknowledgeIppPackage(serializedPackage);
                        }
                        catch
                        {
                            package = null;
                        }

                        break;
                    // Unknown command characters also give null, which ends the current Parse
                    // call.
                    default:
                        package = null;
                        break;
                }

                return package;
            }

            /// <summary>
            /// <para>Tests data array whether package is in array and if yes, it removes all bytes lying before package</para>
            /// <para>If there are no data between package, it is possible that other detection can fail (because algorith looks for '^' character as start character</para>
            /// </summary>
            /// <returns>Detected package</returns>
            /// <remarks>'IPP' packages has one package per received data</remarks>
            /// <remarks>'TXT' packages has unknown numer of packages per received data </remarks>
            private TestOuput TestAndCorrectInputData()
            {
                // Scans from the front and stops at the first boundary: a line terminator before
                // any '~', or after a '~' but before a '^', means textual, while a '^' after a '~'
                // means a binary frame; a '^' seen while Idle is skipped. Example: for bytes x, y,
                // '~', ..., '^', startByte becomes 2 at the '~', the scan stops at the '^', and
                // the two leading bytes are removed so the frame starts at index 0.
                TestState testState = TestState.Idle;

                int startByte = 0;
                byte startIppByte = (byte)'^';
                byte startTxtByte = (byte)'~';

                for (int i = 0; i < dataList.Count; i++)
                {
                    if (testState == TestState.Idle)
                    {
                        // Test second start character
                        if (dataList[i] == startTxtByte)
                        {
                            startByte = i;
                            testState = TestState.StartFound;

                            // Test next character
                            continue;
                        }

                        // Test for possible line terminators
                        if (TextualIppPackage.PossibleLineTerminators.Any(t => (byte)t == dataList[i]))
                        {
                            testState = TestState.DetectedTxt;

                            // Package detected
                            break;
                        }
                    }

                    // Found first valid start character
                    if (testState == TestState.StartFound)
                    {
                        // Test for second start character
                        if (dataList[i] == startTxtByte)
                        {
                            // A repeated '~' moves the start forward, so only the last '~' before
                            // the '^' opens the frame and earlier bytes are discarded with the
                            // prefix.
                            startByte = i;
                        }
                        else
                        {
                            // Test for possible line terminators
                            if (TextualIppPackage.PossibleLineTerminators.Any(t => (byte)t == dataList[i]))
                            {
                                testState = TestState.DetectedTxt;

                                // Package detected
                                break;
                            }

                            // Test for end character
                            if (dataList[i] == startIppByte)
                            {
                                // package end found
                                testState = TestState.DetectedIpp;

                                // Package detected
                                break;
                            }
                        }
                    }
                }

                // Package detected
                if (testState == TestState.DetectedIpp)
                {
                    // After this trim the frame's '~' is at index 0 and the first '^' in the list
                    // ends it, which ParsePackage relies on when it uses IndexOf.
                    if (startByte > 0)
                    {
                        // Remove all bytes laying before start char
                        dataList.RemoveRange(0, startByte);
                    }

                    return TestOuput.Ipp;
                }
                else if (testState == TestState.DetectedTxt)
                {
                    // The textual case leaves the buffer untouched; ParsePackage cuts from index
                    // 0.
                    return TestOuput.Txt;
                }

                // No boundary yet, so the bytes wait for more data.
                return TestOuput.Nothing;
            }

            /// <summary>
            /// Parse all available (cached) packages
            /// </summary>
            /// <returns>Instance of IIppPackage if at least one packages has been parsed, null otherwise</returns>
            private IIppPackage ParsePackage()
            {
                // Cuts one package off the front of dataList. It returns null when nothing is
                // complete, and also when a binary frame could not be built, in which case the
                // frame's bytes are still removed.
                TestOuput testResult;

                testResult = this.TestAndCorrectInputData();

                if (testResult == TestOuput.Txt)
                {
                    int position;
                    // Always found, because Txt is reported only after a terminator was seen; the
                    // do-while then takes in every terminator directly after it. Example: with T a
                    // terminator, bytes A B T T C give 2, the loop stops at 4, the package is A B
                    // T T and C stays buffered.
                    position = dataList.FindIndex(b => TextualIppPackage.PossibleLineTerminators.Any(t => (byte)t == b));

                    do
                    {
                        position++;
                    }
                    while (position < dataList.Count() && TextualIppPackage.PossibleLineTerminators.Any(t => (byte)t == dataList[position]));

                    List<byte> package = dataList.GetRange(0, position);

                    DebugWriter.TraceCommunication("Parsed package: " + new string(Encoding.UTF8.GetChars(package.ToArray())), DebugWriter.CommunicationOption.IncomingPackets, DebugWriter.DebugLevelOption.Normal);

                    // Remove parsed package from package array
                    dataList.RemoveRange(0, position);

                    return new TextualIppPackage(package);
                }
                else if (testResult != TestOuput.Nothing)
                {
                    // Get start position
                    int start = dataList.IndexOf((byte)'~');

                    // Get end position
                    int end = dataList.IndexOf((byte)'^');

                    // Get package length
                    int length = end - start + 1;

                    // Get serialized package and create firmware
                    byte[] serializedPackage;

                    // start is 0 after the trim and end is the first '^', so length covers '~'
                    // through '^' inclusive; with '^' at index 9 it is 10.
                    serializedPackage = dataList.GetRange(start, length).ToArray();

                    DebugWriter.TraceCommunication("Parsed package: " + new string(Encoding.UTF8.GetChars(serializedPackage)), DebugWriter.CommunicationOption.IncomingPackets, DebugWriter.DebugLevelOption.Normal);

                    // Built before removal, but a null result still consumes the frame below.
                    IIppPackage result = this.CreateIppPackage(serializedPackage);

                    // Remove none/unknown characters from package array

                    if (dataList.Count > (end + 1))
                    {
                        // One carriage return directly after '^' is dropped with the frame; for
                        // example end 9 with byte 10 equal to 0x0D makes length 11.
                        if (dataList[end + 1] == 0x0D)
                        {
                            length++;
                        }
                    }

                    // Removing from index 0, which equals start here, takes the frame and its
                    // optional CR out of the buffer.
                    dataList.RemoveRange(0, length);

                    // Return parsed message
                    return result;
                }

                // Nothing complete; Parse stops and the partial data stays.
                return null;
            }

            public void Reset()
            {
                // Drops partial data; Open calls it so bytes from an earlier session cannot merge
                // with new ones.
                this.dataList.Clear();
            }

            /// <summary>
            /// Add data to parser data pool.
            /// </summary>
            /// <param name="data">Array of bytes</param>
            public void Add(byte[] data, int count)
            {
                // Appends the first count bytes of data; null data or a count of zero or less adds
                // nothing.
                byte[] newData;

                if ((data != null) && (count > 0))
                {
                    // count is clamped to the array length, so count 10 on a 6-byte array adds 6
                    // bytes.
                    if (count > data.Length)
                    {
                        count = data.Length;
                    }

                    // DataReceiveHandler sizes the buffer from BytesToRead but passes Read's
                    // count, so only the filled part is copied when it is shorter.
                    if (count != data.Length)
                    {
                        newData = new byte[count];
                        Array.Copy(data, 0, newData, 0, count);
                    }
                    else
                    {
                        newData = data;
                    }

                    this.dataList.AddRange(newData);
                }
            }

            /// <summary>
            /// Parse all available (cached) packages
            /// </summary>
            /// <returns>List of parsed package (empty list if no package has been parsed</returns>
            public List<IIppPackage> Parse()
            {
                // Calls ParsePackage until it yields null or the buffer is empty, so one call can
                // return several packages in arrival order.
                List<IIppPackage> result = new List<IIppPackage>();

                while (this.dataList.Count > 0)
                {
                    IIppPackage ippPackage;

                    // Parse package
                    ippPackage = this.ParsePackage();

                    // Nothing found
                    if (ippPackage == null)
                    {
                        // A null also comes from a binary frame that failed to build; bytes after
                        // it then wait for the next Parse call.
                        break;
                    }

                    // Package assemblied
                    result.Add(ippPackage);
                }

                return result;
            }

            /// <summary>
            /// Parser constructor
            /// </summary>
            /// <param name="capacity">Data pool capacity</param>
            public PackageParser(int capacity)
            {
                // capacity only presizes the list; it grows when more bytes are buffered.
                this.dataList = new List<byte>(capacity);
            }
        }

        /// <summary>
        /// Initial capacity of the parser buffer, 128 KiB.
        /// </summary>
        private const int BUFFER_SIZE = 131072;

        /// <summary>
        /// Transport whose DataReceived event feeds DataReceiveHandler and whose Write calls are
        /// serialized by txLocker.
        /// </summary>
        private IIppLink ippLink;

        /// <summary>
        /// Milliseconds that send waits for each acknowledge or textual answer, and that
        /// SendHandShake waits for the "2" reply.
        /// </summary>
        private int sendTimeout;

        /// <summary>
        /// Wait in milliseconds used by ReceivePackage when no timeout is passed.
        /// </summary>
        private int receiveTimeout;

        /// <summary>
        /// Write attempts send makes per package; zero makes send return Timeout without writing. A
        /// SerialIppLink also receives it.
        /// </summary>
        private int retryCount;

        private PackageParser packageParser;

        /// <summary>
        /// Packages for the application, filled on the receiving thread and drained by
        /// ReceivePackage on caller threads.
        /// </summary>
        private ConcurrentQueue<IIppPackage> receivedPackages;

        /// <summary>
        /// Signalled once per queued package; ReceivePackage checks the queue before waiting on it.
        /// </summary>
        private AutoResetEvent receivedPackageEvent;

        /// <summary>
        /// Latest acknowledge received; send reads a copy through ReceivedAcknowledgePackage after
        /// receivedAcknowledgePackageEvent fires.
        /// </summary>
        private AcknowledgeIppPackage receivedAcknowledgePackage;

        private AutoResetEvent receivedAcknowledgePackageEvent;

        /// <summary>
        /// Set by every textual package received, which releases a send waiting for a textual
        /// answer; the answer is not matched to the request.
        /// </summary>
        private AutoResetEvent receivedTextualPackageAnswerEvent;

        /// <summary>
        /// Read under locker by IsOpen; Open and Close set it.
        /// </summary>
        private bool isOpen;

        private bool disposed = false;

        /// <summary>
        /// Guards isOpen, both packet ids, the stored acknowledge and connectionStatusTable.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Zero/One id of the last data package sent successfully; SetCorrectPacketId flips it for
        /// the next package, and Open and SetIsConnected reset it to None.
        /// </summary>
        private BaseIppPackage.PacketTypeId lastSentPacketId;

        /// <summary>
        /// Id of the last accepted standard package; a package repeating it is acknowledged but not
        /// queued again.
        /// </summary>
        private BaseIppPackage.PacketTypeId lastReceivedPacketId;

        /// <summary>
        /// Per device address, whether the handshake has completed; a missing key counts as not
        /// connected.
        /// </summary>
        private Dictionary<char, bool> connectionStatusTable;

        /// <summary>
        /// Serializes link writes, which come from callers of SendPackage, from the receive
        /// handler's acknowledges and replies, and from handshake tasks.
        /// </summary>
        private object txLocker = new object();

        /// <summary>
        /// Allows one SendHandShake at a time, because they all wait on the single
        /// connectionEstablishedEvent.
        /// </summary>
        private object handshakeLock = new object();

        /// <summary>
        /// Guards doingHandshake, which the receive handler reads to avoid starting a second
        /// handshake task while one runs.
        /// </summary>
        private object doingHandshakeLock = new object();

        /// <summary>
        /// Set when a "2" control reply arrives; SendHandShake resets it before sending "1" and
        /// waits on it.
        /// </summary>
        private AutoResetEvent connectionEstablishedEvent;

        private bool doingHandshake;

        /// <summary>
        /// True while DataReceiveHandler runs, with receivingThread naming its thread; Close polls
        /// both so the link is not closed during a read.
        /// </summary>
        private bool inReceiving;
        private Thread receivingThread;

        /// <summary>
        /// Raised after each package is queued, on the thread running DataReceiveHandler.
        /// </summary>
        public event NewIppPackageEventHandler NewIppPackage;

        public bool IsOpen
        {
            get
            {
                DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

                bool result;

                lock (this.locker)
                {
                    result = this.isOpen;
                }

                DebugWriter.TraceWorkflow(String.Format("IsOpen {0}", result), DebugWriter.DebugLevelOption.Normal);

                return result;
            }
        }

        /// <summary>
        /// Counts queued packages at the moment of the call; the receiving thread may add more
        /// right after.
        /// </summary>
        public int AvailablePackagesCount
        {
            get
            {
                DebugWriter.TraceWorkflow(String.Format("AvailablePackagesCount {0}", this.receivedPackages.Count()), DebugWriter.DebugLevelOption.Normal);

                return this.receivedPackages.Count();
            }
        }

        public bool ArePackagesAvailable
        {
            get
            {
                DebugWriter.TraceWorkflow(String.Format("ArePackagesAvailable {0}", this.receivedPackages.Count() > 0), DebugWriter.DebugLevelOption.Normal);

                return this.receivedPackages.Count() > 0;
            }
        }

        private AcknowledgeIppPackage ReceivedAcknowledgePackage
        {
            get
            {
                AcknowledgeIppPackage result;

                lock (this.locker)
                {
                    // Returns a fresh object parsed from the stored acknowledge's bytes, so Status
                    // is read without holding locker.
                    result = new AcknowledgeIppPackage(this.receivedAcknowledgePackage.Serialize());
                }

                return result;
            }

            set
            {
                lock (this.locker)
                {
                    this.receivedAcknowledgePackage = value;
                }
            }
        }

        private bool DoingHandshake
        {
            get
            {
                bool result;

                lock (this.doingHandshakeLock)
                {
                    result = this.doingHandshake;
                }

                return result;
            }

            set
            {
                lock (this.doingHandshakeLock)
                {
                    this.doingHandshake = value;
                }
            }
        }

        private BaseIppPackage.PacketTypeId LastReceivedPacketId
        {
            get
            {
                BaseIppPackage.PacketTypeId result;

                lock (this.locker)
                {
                    result = this.lastReceivedPacketId;
                }

                return result;
            }

            set
            {
                lock (this.locker)
                {
                    this.lastReceivedPacketId = value;
                }
            }
        }

        private BaseIppPackage.PacketTypeId LastSentPacketId
        {
            get
            {
                BaseIppPackage.PacketTypeId result;

                lock (this.locker)
                {
                    result = this.lastSentPacketId;
                }

                return result;
            }

            set
            {
                lock (this.locker)
                {
                    this.lastSentPacketId = value;
                }
            }
        }

        /// <summary>
        /// Records the handshake state for a device and restarts both id sequences, which are
        /// shared by all devices: the next numbered package sent gets Zero, and the next one
        /// received is not taken as a repeat.
        /// </summary>
        private void SetIsConnected(char toDevice, bool value)
        {
            DebugWriter.TraceWorkflow(String.Format("FromDevice: {0} value: {1}", toDevice, value), DebugWriter.DebugLevelOption.Normal);

            lock (this.locker)
            {
                this.lastReceivedPacketId = BaseIppPackage.PacketTypeId.None;
                this.lastSentPacketId = BaseIppPackage.PacketTypeId.None;
                this.connectionStatusTable[toDevice] = value;
            }

            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);
        }

        /// <summary>
        /// The package is queued before the event and the callback fire, so a woken ReceivePackage
        /// or a subscriber finds it in the queue.
        /// </summary>
        private void AddNewPackage(IIppPackage package)
        {
            // Add package to queue of new packages
            this.receivedPackages.Enqueue(package);

            // Send new package event
            this.receivedPackageEvent.Set();

            // Newt package event
            this.OnNewIppPackage(EventArgs.Empty);
        }

        /// <summary>
        /// The acknowledge is stored before signalling, so the send woken by the event reads this
        /// status.
        /// </summary>
        private void ProcessReceivedAcknowlePackage(AcknowledgeIppPackage package)
        {
            if (package != null)
            {
                this.ReceivedAcknowledgePackage = package;
                this.receivedAcknowledgePackageEvent.Set();
            }
        }

        /// <summary>
        /// Handshake responder: "1" is answered with "2" and marks the sender not connected; "2" is
        /// answered with "3", marks the sender connected and releases SendHandShake; "3" marks the
        /// sender connected. Replies swap device and port fields so they go back to the sender, and
        /// other content is ignored.
        /// </summary>
        private void ProcessReceivedControlPackage(ControlIppPackage package)
        {
            if (package == null)
            {
                return;
            }

            // Devices want to see each other
            if (IppPackageHelper.ConvertByteListToText(package.GetContent()) == "1")
            {
                // A "1" means the sender is starting over, so its entry drops to false until its
                // "3" arrives; NoAck keeps SetCorrectPacketId from renumbering the reply.
                ControlIppPackage controlPackage = new ControlIppPackage(package.ToDevice, package.FromDevice, package.DstPort, package.SrcPort, IppPackageHelper.ConvertTextToByteList("2"), DataIppPackage.Encoding.Utf8);

                // We doesn't need to demand acknowledge
                controlPackage.PacketId = BaseIppPackage.PacketTypeId.NoAck;

                // Send back answer
                this.send(controlPackage);

                // Connection has been terminated
                SetIsConnected(package.FromDevice, false);
            }
            else if (IppPackageHelper.ConvertByteListToText(package.GetContent()) == "2")
            {
                ControlIppPackage controlPackage = new ControlIppPackage(package.ToDevice, package.FromDevice, package.DstPort, package.SrcPort, IppPackageHelper.ConvertTextToByteList("3"), DataIppPackage.Encoding.Utf8);

                // We doesn't need to demand acknowledge
                controlPackage.PacketId = BaseIppPackage.PacketTypeId.NoAck;

                // Send back answer
                this.send(controlPackage);

                // Connection has been established
                SetIsConnected(package.FromDevice, true);

                // Signalled after the table update, so SendHandShake returns with IsConnected
                // already true for that device.
                this.connectionEstablishedEvent.Set();
            }
            else if (IppPackageHelper.ConvertByteListToText(package.GetContent()) == "3")
            {
                // Connection has been established
                SetIsConnected(package.FromDevice, true);
            }
        }

        /// <summary>
        /// Acknowledges when asked, then queues the package unless its CRC is invalid or its id
        /// repeats the last accepted one. The acknowledge status follows the CRC: Valid gives Ok,
        /// Invalid gives Not_Ok, any other status gives Ok_NoCrc.
        /// </summary>
        private void ProcessReceivedStandardPackage(StandardIppPackage package)
        {
            AcknowledgeIppPackage.AckStatus returnStatus = AcknowledgeIppPackage.AckStatus.Ok;

            if (package == null)
            {
                return;
            }

            if (package.DemandAcknowledge)
            {
                if (package.CrcStatus == BaseIppPackage.CrcStatusType.Valid)
                {
                    returnStatus = AcknowledgeIppPackage.AckStatus.Ok;
                }
                else
                {
                    if (returnStatus == AcknowledgeIppPackage.AckStatus.Ok)
                    {
                        returnStatus = AcknowledgeIppPackage.AckStatus.Ok_NoCrc;
                    }
                }

                if (package.CrcStatus == BaseIppPackage.CrcStatusType.Invalid)
                {
                    returnStatus = AcknowledgeIppPackage.AckStatus.Not_Ok;
                }

                // Addresses and ports are swapped so the acknowledge goes back to the sender, and
                // the packet id is copied so it answers this package.
                AcknowledgeIppPackage response = new AcknowledgeIppPackage(package.ToDevice, package.FromDevice, package.DstPort, package.SrcPort, returnStatus);
                response.PacketId = package.PacketId;

                // Respond If ACKNOWLEDGE is ON
                this.send(response);
            }

            // Ignore incorrectly formated package
            if (package.CrcStatus == BaseIppPackage.CrcStatusType.Invalid)
            {
                // A corrupted package was answered Not_Ok above, which makes the sender's send
                // resend it, so this copy is not queued.
                return;
            }

            // Ignore packages which already had been received
            if (package.PacketId != this.LastReceivedPacketId)
            {
                // A repeat arrives when the sender's wait for our acknowledge timed out and it
                // resent the same id; it is acknowledged again but not queued. Example: ids Zero,
                // Zero, One queue the first Zero and the One.
                if (package.PacketId != BaseIppPackage.PacketTypeId.NoAck)
                {
                    // A NoAck package always differs from the stored id, so it is always queued,
                    // and storing only numbered ids keeps it from causing a later numbered package
                    // to be rejected.
                    this.LastReceivedPacketId = package.PacketId;
                }

                this.AddNewPackage(package);
            }
            else
            {
                DebugWriter.TraceCommunication("Package already received (based on PacketId), package doesn't delivered to client", DebugWriter.CommunicationOption.IncomingPackets, DebugWriter.DebugLevelOption.Warning);
            }
        }

        private void ProcessReceivedTextualPackage(TextualIppPackage package)
        {
            if (package == null)
            {
                return;
            }

            // Signals before queueing; a send waiting for a textual answer wakes on any textual
            // package.
            this.receivedTextualPackageAnswerEvent.Set();
            this.AddNewPackage(package);
        }

        /// <summary>
        /// Data recive event handler
        /// </summary>
        /// <param name="sender">
        /// Object who sent the event
        /// </param>
        /// <param name="e">
        /// Event parameters
        /// </param>
        private void DataReceiveHandler(object sender, EventArgs e)
        {
            // Runs on the thread that raises the link's DataReceived: it drains every readable
            // byte into the parser, parses all complete packages and dispatches them. Control
            // packages are always processed; other binary packages from a device not marked
            // connected are discarded and start a handshake instead; textual packages need no
            // handshake.
            List<IIppPackage> receivedPackages;
            byte[] data;

            // Published so Close can wait until this handler has left, unless Close runs inside
            // it.
            this.inReceiving = true;
            this.receivingThread = Thread.CurrentThread;

            DebugWriter.TraceWorkflow("Start", DebugWriter.DebugLevelOption.Normal);

            try
            {
                // BytesToRead is checked again after each chunk, so bytes that arrive while
                // reading are taken before parsing.
                while (this.ippLink.BytesToRead > 0)
                {
                    int count;

                    DebugWriter.TraceWorkflow(String.Format("this.ipplink.BytesToRead is {0}", this.ippLink.BytesToRead), DebugWriter.DebugLevelOption.Normal);

                    data = new byte[this.ippLink.BytesToRead];

                    // Read may return fewer bytes than requested; Add uses count, not data.Length.
                    count = this.ippLink.Read(data, 0, data.Length);

                    DebugWriter.TraceWorkflow(String.Format("this.ipplink.BytesRead is {0}", count), DebugWriter.DebugLevelOption.Normal);

                    DebugWriter.TraceCommunication("Received data: " + new string(Encoding.UTF8.GetChars(data)) + Environment.NewLine, DebugWriter.CommunicationOption.IncomingRawData, DebugWriter.DebugLevelOption.Normal);

                    this.packageParser.Add(data, count);
                }

                DebugWriter.TraceWorkflow("Input buffer has been processed", DebugWriter.DebugLevelOption.Normal);

                // Parsing runs once after the link is drained; incomplete packages stay in the
                // parser for the next event.
                receivedPackages = this.packageParser.Parse();

                if (receivedPackages.Count > 0)
                {
                    DebugWriter.TraceWorkflow(String.Format("{0} packages found", receivedPackages.Count), DebugWriter.DebugLevelOption.Normal);

                    foreach (IIppPackage package in receivedPackages)
                    {
                        if (package is BaseIppPackage)
                        {
                            BaseIppPackage tempPackage;
                            tempPackage = package as BaseIppPackage;

                            if (tempPackage != null)
                            {
                                // Control packages are handled before the connection check,
                                // because they are how a device becomes connected.
                                if (tempPackage is ControlIppPackage)
                                {
                                    // Process control package
                                    this.ProcessReceivedControlPackage(tempPackage as ControlIppPackage);
                                }
                                else if (!this.IsConnected(tempPackage.FromDevice))
                                {
                                    // Send control package because currently connection isn't opened

                                    // Port hasn't been tunneled
                                    // Do test handshake
                                    if (!this.DoingHandshake)
                                    {
                                        // The handshake runs on its own task because SendHandShake
                                        // blocks until the "2" reply is processed, and run inline
                                        // it would block the handler that must deliver that reply.
                                        // Device and port fields are swapped to address the
                                        // sender, and the package that triggered it is not
                                        // processed.
                                        Task.Factory.StartNew(() => SendHandShake(tempPackage.ToDevice, tempPackage.FromDevice, tempPackage.DstPort, tempPackage.SrcPort));
                                    }
                                }
                                else if (tempPackage is AcknowledgeIppPackage)
                                {
                                    // Process Acknowlede package
                                    this.ProcessReceivedAcknowlePackage(package as AcknowledgeIppPackage);
                                }
                                else if (tempPackage is StandardIppPackage)
                                {
                                    // Process standard IPP package
                                    this.ProcessReceivedStandardPackage(package as StandardIppPackage);
                                }
                            }
                        }
                        else if (package is TextualIppPackage)
                        {
                            // Process textual package
                            this.ProcessReceivedTextualPackage(package as TextualIppPackage);
                        }
                    }
                }
                else
                {
                    DebugWriter.TraceWorkflow("No packages found anymore", DebugWriter.DebugLevelOption.Normal);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including ones from NewIppPackage subscribers, are logged and end
                // the current batch without reaching the code that raised DataReceived.
                DebugWriter.TraceWorkflow("Error: " + ex.Message, DebugWriter.DebugLevelOption.Error);
            }
            finally
            {
                // Cleared in finally so Close stops waiting even after a failure.
                this.inReceiving = false;
                DebugWriter.TraceWorkflow("End", DebugWriter.DebugLevelOption.Normal);
            }
        }

        /// <summary>
        /// Set correct package id
        /// </summary>
        /// <param name="package">Package</param>
        private void SetCorrectPacketId(DataIppPackage package)
        {
            // Numbers data packages Zero or One, opposite to the last successful send; NoAck
            // packages keep their id. LastSentPacketId changes only after success, so a retry gets
            // the same id: with last One the package gets Zero, a timeout leaves last at One, and
            // the retry is Zero again.
            DebugWriter.TraceWorkflow("Start", DebugWriter.DebugLevelOption.Normal);

            // Acknowledge package has to have specific package id
            if (package.PacketId != BaseIppPackage.PacketTypeId.NoAck)
            {
                if (this.LastSentPacketId == BaseIppPackage.PacketTypeId.Zero)
                {
                    DebugWriter.TraceWorkflow("Last packet id was '0' then set up '1'", DebugWriter.DebugLevelOption.Normal);
                    package.PacketId = BaseIppPackage.PacketTypeId.One;
                }
                else if (this.LastSentPacketId == BaseIppPackage.PacketTypeId.One)
                {
                    DebugWriter.TraceWorkflow("Last packet id was '1' then set up '0'", DebugWriter.DebugLevelOption.Normal);
                    package.PacketId = BaseIppPackage.PacketTypeId.Zero;
                }
                else
                {
                    // None after Open or SetIsConnected, like any other value, starts the sequence
                    // at Zero.
                    DebugWriter.TraceWorkflow("No last packed id found, setuping default '0'", DebugWriter.DebugLevelOption.Normal);
                    package.PacketId = BaseIppPackage.PacketTypeId.Zero;
                }
            }

            DebugWriter.TraceWorkflow("End", DebugWriter.DebugLevelOption.Normal);
        }

        /// <summary>
        /// Changes actual value of last sent package id
        /// </summary>
        /// <param name="package">Package to resolve</param>
        private void SetLastSentPackageId(IIppPackage package)
        {
            // Only DataIppPackage instances have an id to remember; acknowledges and other
            // packages leave LastSentPacketId as it is.
            DebugWriter.TraceWorkflow("Start", DebugWriter.DebugLevelOption.Normal);

            DataIppPackage packageToSave = package as DataIppPackage;

            if (packageToSave != null)
            {
                this.LastSentPacketId = packageToSave.PacketId;
                DebugWriter.TraceWorkflow("Last package id has been changed to: ", DebugWriter.DebugLevelOption.Normal);
            }
            else
            {
                DebugWriter.TraceWorkflow("No changes to last package id because it is not suported package", DebugWriter.DebugLevelOption.Warning);
            }
        }

        /// <summary>
        /// Sens handshake (control) packages
        /// </summary>
        /// <param name="fromDevice">
        /// <para>Identification of the source device which transmits the package</para>
        /// <para>Only one character is allowed. Allowed value from '0' to 'Z'</para>
        /// </param>
        /// <param name="toDevice">
        /// <para>Identification of the destination device which shall transmit the package</para>
        /// <para>Only one character is allowed. Allowed value from '0' to 'Z'</para>
        /// </param>
        /// <returns>Result of operation</returns>
        public SendResult SendHandShake(char fromDevice, char toDevice, char srcPort, char dstPort)
        {
            // Initiating side of the handshake: sends "1" and waits up to sendTimeout for the "2"
            // reply, which ProcessReceivedControlPackage answers with "3" before setting
            // connectionEstablishedEvent. Returns the send failure, Timeout, or Ok, and clears
            // DoingHandshake on each path.
            ControlIppPackage changeCommPropPackage;
            SendResult tempResult;
            SendResult returnResult;

            DebugWriter.TraceWorkflow(String.Format("DestinationDevice {0}", toDevice), DebugWriter.DebugLevelOption.Normal);

            // One handshake at a time; concurrent callers wait here and each then sends its own
            // "1".
            lock (this.handshakeLock)
            {
                DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

                // Connection must be opened firstly
                this.DoingHandshake = true;

                changeCommPropPackage = new ControlIppPackage(fromDevice, toDevice, srcPort, dstPort, IppPackageHelper.ConvertTextToByteList("1"), DataIppPackage.Encoding.Utf8);

                // We doesn't need to demand acknowledge
                changeCommPropPackage.PacketId = BaseIppPackage.PacketTypeId.NoAck;

                // Reset before sending so a signal left from an earlier handshake cannot release
                // this wait before the reply arrives.
                this.connectionEstablishedEvent.Reset();

                // A Connection_Closed or Timeout from send is returned as it is, without waiting
                // for a reply.
                tempResult = this.send(changeCommPropPackage);

                if (tempResult != SendResult.Ok)
                {
                    this.DoingHandshake = false;
                    DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);
                    returnResult = tempResult;
                }
                else if (!this.connectionEstablishedEvent.WaitOne(this.sendTimeout))
                {
                    // Wait for connection established
                    this.DoingHandshake = false;
                    DebugWriter.TraceWorkflow("Timeout !!!", DebugWriter.DebugLevelOption.Normal);
                    returnResult = SendResult.Timeout;
                }
                else
                {
                    // Done
                    this.DoingHandshake = false;

                    DebugWriter.TraceWorkflow("End", DebugWriter.DebugLevelOption.Normal);
                    returnResult = SendResult.Ok;
                }
            }

            return returnResult;
        }

        /// <summary>
        /// Send list of IPP package and ensure on data link layer delivery
        /// </summary>
        /// <param name="package">List of packages to send</param>
        /// <returns>Result of operation</returns>
        private SendResult send(IIppPackage package)
        {
            // True only for a textual package that expects an answer; other packages never wait
            // for a textual reply.
            Func<bool> waitForAnswer = () =>
            {
                TextualIppPackage textualPackage = package as TextualIppPackage;

                if (textualPackage == null)
                {
                    return false;
                }

                return textualPackage.WaitForAnswer;
            };

            DebugWriter.TraceWorkflow("Start thread: " + Thread.CurrentThread.Name, DebugWriter.DebugLevelOption.Normal);

            // Check serial port
            if (!this.IsOpen)
            {
                // Nothing is written and no attempt is used when the connection is closed.
                DebugWriter.TraceWorkflow("Connection not opened", DebugWriter.DebugLevelOption.Warning);
                return SendResult.Connection_Closed;
            }

            // Each timeout or Not_Ok acknowledge uses one attempt; with retryCount 3, three
            // unanswered writes take up to three sendTimeout waits, then end in Timeout and mark
            // ToDevice not connected.
            int currentRetry = this.retryCount;

            while (currentRetry > 0)
            {
                // The id is chosen on every attempt, but a resend keeps the same id because
                // LastSentPacketId changes only on success, which lets the receiver drop the
                // duplicate.
                if (package is DataIppPackage)
                {
                    DataIppPackage tempPack = package as DataIppPackage;
                    this.SetCorrectPacketId(tempPack);
                }

                byte[] data = package.Serialize();

                // Events are reset before the write, not after, so a reply arriving right after
                // the write is not cleared.
                if (package.DemandAcknowledge)
                {
                    this.receivedAcknowledgePackageEvent.Reset();
                }
                else if (waitForAnswer())
                {
                    this.receivedTextualPackageAnswerEvent.Reset();
                }

                DebugWriter.TraceCommunication("Send package: " + Encoding.UTF8.GetString(data), DebugWriter.CommunicationOption.OutgoingPackets, DebugWriter.DebugLevelOption.Normal);

                // Writes from several threads stay whole on the link.
                lock (this.txLocker)
                {
                    this.ippLink.Write(data, 0, data.Length);
                }

                if (package.DemandAcknowledge)
                {
                    DebugWriter.TraceWorkflow("Waiting for response", DebugWriter.DebugLevelOption.Normal);
                    // A timeout uses an attempt and resends the package.
                    if (!this.receivedAcknowledgePackageEvent.WaitOne(this.sendTimeout))
                    {
                        DebugWriter.TraceWorkflow("Timeout !!!", DebugWriter.DebugLevelOption.Normal);
                        currentRetry--;
                        continue;
                    }

                    // Any acknowledge that signals is taken as the reply to this package; only
                    // Not_Ok triggers a resend, while Ok and Ok_NoCrc both succeed.
                    if (this.ReceivedAcknowledgePackage.Status == AcknowledgeIppPackage.AckStatus.Not_Ok)
                    {
                        DebugWriter.TraceWorkflow("Received acknowledge with 'N' status", DebugWriter.DebugLevelOption.Normal);
                        currentRetry--;
                        continue;
                    }

                    // All ok remember last package id
                    this.SetLastSentPackageId(package);

                    break;
                }
                else if (waitForAnswer())
                {
                    DebugWriter.TraceWorkflow("Waiting for answer", DebugWriter.DebugLevelOption.Normal);
                    // A missing textual answer uses an attempt and resends the package.
                    if (this.receivedTextualPackageAnswerEvent.WaitOne(this.sendTimeout))
                    {
                        // All ok go out from cycle
                        break;
                    }
                    else
                    {
                        DebugWriter.TraceWorkflow("Timeout !!!", DebugWriter.DebugLevelOption.Normal);
                        currentRetry--;
                    }
                }
                else
                {
                    // All ok remember last package id
                    this.SetLastSentPackageId(package);

                    // All ok go out from cycle
                    break;
                }
            }

            // Attempts used up: the target is marked not connected, so the next SendPackage to it
            // starts with a handshake.
            if (currentRetry == 0)
            {
                BaseIppPackage tmpPackage = package as BaseIppPackage;

                if (tmpPackage != null)
                {
                    this.SetIsConnected(tmpPackage.ToDevice, false);
                }

                DebugWriter.TraceWorkflow("Result is set to " + Enum.GetName(typeof(SendResult), SendResult.Timeout), DebugWriter.DebugLevelOption.Warning);
                return SendResult.Timeout;
            }

            DebugWriter.TraceWorkflow("Result is set to " + Enum.GetName(typeof(SendResult), SendResult.Ok), DebugWriter.DebugLevelOption.Normal);
            return SendResult.Ok;
        }

        /// <summary>
        /// Invoked on the receiving thread; a subscriber that throws is caught by
        /// DataReceiveHandler.
        /// </summary>
        protected virtual void OnNewIppPackage(EventArgs e)
        {
            if (this.NewIppPackage != null)
            {
                this.NewIppPackage(this, e);
            }
        }

        /// <summary>
        /// Checks whether device is connected (some package has been already received)
        /// </summary>
        /// <param name="toDevice">Device address</param>
        /// <returns>True if device communication has been opened/received false otherwise</returns>
        public bool IsConnected(char toDevice)
        {
            // Devices that have never completed a handshake report false.
            bool result;

            DebugWriter.TraceWorkflow(String.Format("Start {0}", toDevice), DebugWriter.DebugLevelOption.Normal);

            lock (this.locker)
            {
                if (!this.connectionStatusTable.ContainsKey(toDevice))
                {
                    result = false;
                }
                else
                {
                    result = this.connectionStatusTable[toDevice];
                }
            }

            DebugWriter.TraceWorkflow(String.Format("Result is set to {0}", result), DebugWriter.DebugLevelOption.Normal);

            return result;
        }

        /// <summary>
        /// Both sizes are decided by the link, with suggestedSize passed through.
        /// </summary>
        public int GetRecommendedMaxReadPacketSizeInBytes(int suggestedSize)
        {
            return this.ippLink.GetRecommendedReadBufferSize(suggestedSize);
        }

        public int GetRecommendedMaxWritePacketSizeInBytes(int suggestedSize)
        {
            return this.ippLink.GetRecommendedWriteBufferSize(suggestedSize);
        }

        /// <summary>
        /// Gets Receive timeout in miliseconds
        /// </summary>
        public int ReceiveTimeout
        {
            get
            {
                return this.receiveTimeout;
            }
        }

        /// <summary>
        /// Gets Send timeout in miliseconds
        /// </summary>
        public int SendTimeout
        {
            get
            {
                return this.sendTimeout;
            }
        }

        /// <summary>
        /// Constructs IppConnection class via all parameters
        /// </summary>
        /// <param name="ippLink">Communication link</param>
        /// <param name="sendTimeoutInMiliseconds">Send operation timeout in miliseconds</param>
        /// <param name="receiveTimeoutInMiliseconds">Receive operation timeout in miliseconds</param>
        /// <param name="retryCount">Retry count during communication errors</param>
        public IppConnection(IIppLink ippLink, int sendTimeoutInMiliseconds, int receiveTimeoutInMiliseconds, int retryCount)
        {
            // Only stores settings and creates the parser, queue, table and events; nothing is
            // read or written until Open.
            SerialIppLink serialIppLink;

            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

            this.ippLink = ippLink;
            serialIppLink = ippLink as SerialIppLink;

            // Only a SerialIppLink receives the retry count; other links get just the send and
            // receive settings held here.
            if (serialIppLink != null)
            {
                serialIppLink.RetryCount = retryCount;
            }

            this.sendTimeout = sendTimeoutInMiliseconds;
            this.receiveTimeout = receiveTimeoutInMiliseconds;
            this.retryCount = retryCount;

            this.packageParser = new PackageParser(BUFFER_SIZE);

            this.receivedPackages = new ConcurrentQueue<IIppPackage>();

            this.receivedPackageEvent = new AutoResetEvent(false);

            this.receivedAcknowledgePackageEvent = new AutoResetEvent(false);
            this.receivedTextualPackageAnswerEvent = new AutoResetEvent(false);

            this.connectionStatusTable = new Dictionary<char, bool>();

            this.connectionEstablishedEvent = new AutoResetEvent(false);

            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);
        }

        /// <summary>
        /// Dispose seiral connection
        /// </summary>
        /// <param name='disposing'>True if it has to finish non-managed resources, false other wise</param>
        protected virtual void Dispose(bool disposing)
        {
            // Closes first so the handler is detached before the link and events are disposed; the
            // disposed flag makes later calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.Close();

                    this.ippLink.Dispose();
                    this.receivedPackageEvent.Dispose();
                    this.receivedAcknowledgePackageEvent.Dispose();
                    this.receivedTextualPackageAnswerEvent.Dispose();
                    this.connectionEstablishedEvent.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Dispose serial connection
        /// </summary>
        public void Dispose()
        {
            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

            this.Dispose(true);
            GC.SuppressFinalize(this);

            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);
        }

        /// <summary>
        /// Sends package to destination device (package never wait for acknowledge)
        /// </summary>
        /// <param name="package">Package to sent</param>
        /// <returns>Result of sending pack</returns>
        public SendResult SendPackage(IIppPackage package)
        {
            // Runs the handshake with the target device when it is not marked connected, then
            // sends through send, which waits for an acknowledge or answer when the package needs
            // one and retries.
            SendResult sendResult;

            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

            // Check serial port
            if (!this.IsOpen)
            {
                DebugWriter.TraceWorkflow("Connection has to be opened firstly", DebugWriter.DebugLevelOption.Normal);
                return SendResult.Connection_Closed;
            }

            BaseIppPackage baseIppPackage = package as BaseIppPackage;

            if (baseIppPackage != null)
            {
                DebugWriter.TraceWorkflow("Package is influenced by specific port", DebugWriter.DebugLevelOption.Normal);

                // Packages that are not BaseIppPackage skip the handshake and go straight to send.
                if (!this.IsConnected(baseIppPackage.ToDevice))
                {
                    DebugWriter.TraceWorkflow(String.Format("Connection to device {0} has to be opened firstly", baseIppPackage.ToDevice), DebugWriter.DebugLevelOption.Warning);

                    // A failed handshake is returned without sending the package.
                    sendResult = this.SendHandShake(baseIppPackage.FromDevice, baseIppPackage.ToDevice, baseIppPackage.SrcPort, baseIppPackage.DstPort);

                    if (sendResult != SendResult.Ok)
                    {
                        DebugWriter.TraceWorkflow("Result is set to " + Enum.GetName(typeof(SendResult), sendResult), DebugWriter.DebugLevelOption.Normal);
                        return sendResult;
                    }
                }
            }
            else
            {
                DebugWriter.TraceWorkflow("Package is global. Port isn't need to be opened", DebugWriter.DebugLevelOption.Normal);
            }

            sendResult = this.send(package);

            DebugWriter.TraceWorkflow("Result is set to " + Enum.GetName(typeof(SendResult), sendResult), DebugWriter.DebugLevelOption.Normal);

            return sendResult;
        }

        /// <summary>
        /// Command had to block execution for specific amount of miliseconds
        /// </summary>
        /// <param name="package">Package reference where to save result. NULL if timeout is reached</param>
        /// <returns>Result of command operation</returns>
        public ReceiveResult ReceivePackage(out IIppPackage package)
        {
            // Waits up to receiveTimeout.
            return this.ReceivePackage(out package, this.receiveTimeout);
        }

        /// <summary>
        /// Command had to block execution for specific amount of miliseconds
        /// </summary>
        /// <param name="package">Package reference where to save result. NULL if timeout is reached</param>
        /// <param name="timeout">Miliseconds how long to wait for new package</param>
        /// <returns>Result of command operation</returns>
        internal ReceiveResult ReceivePackage(out IIppPackage package, int timeout)
        {
            // Tries the queue first, so queued packages come back at once. After taking one it
            // resets the event, which may still hold that package's signal; any other queued
            // packages are still found because the queue is checked before waiting.
            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

            package = null;

            // Check serial port
            if (!this.IsOpen)
            {
                DebugWriter.TraceWorkflow("Connection not opened", DebugWriter.DebugLevelOption.Warning);
                return ReceiveResult.Connection_Closed;
            }

            // Queue is empty
            if (this.receivedPackages.TryDequeue(out package))
            {
                // Reset event
                this.receivedPackageEvent.Reset();

                DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);
                return ReceiveResult.Ok;
            }
            else
            {
                // Queue of packages is empty
                // Wait for new package
                if (!this.receivedPackageEvent.WaitOne(timeout))
                {
                    // Nothing arrived within timeout.
                    DebugWriter.TraceWorkflow("Timeout !!!", DebugWriter.DebugLevelOption.Warning);

                    return ReceiveResult.Timeout;
                }
                else
                {
                    // Event occured
                    // Is package in queue
                    if (this.receivedPackages.TryDequeue(out package))
                    {
                        DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

                        return ReceiveResult.Ok;
                    }
                    else
                    {
                        // Signalled, but another caller dequeued the package first, so this
                        // reports Timeout.
                        DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

                        return ReceiveResult.Timeout;
                    }
                }
            }
        }

        /// <summary>
        /// Open communication stream
        /// </summary>
        public void Open()
        {
            // Restores a fresh state: ids set to None, parser, connection table and events
            // cleared, queue drained. The handler is attached before the link opens so early data
            // is not missed.
            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

            if (this.IsOpen)
            {
                DebugWriter.TraceWorkflow("Communication is already opened", DebugWriter.DebugLevelOption.Warning);
                return;
            }

            this.lastSentPacketId = BaseIppPackage.PacketTypeId.None;
            this.lastReceivedPacketId = BaseIppPackage.PacketTypeId.None;
            this.inReceiving = false;
            this.packageParser.Reset();
            this.connectionStatusTable.Clear();
            IIppPackage package;
            this.connectionEstablishedEvent.Reset();
            this.receivedPackageEvent.Reset();
            this.receivedAcknowledgePackageEvent.Reset();
            this.receivedTextualPackageAnswerEvent.Reset();

            DebugWriter.TraceWorkflow(String.Format("Removing items from 'receivedPackages' (there are {0} items)", this.receivedPackages.Count()), DebugWriter.DebugLevelOption.Normal);
            // Packages left from a previous session are discarded.
            while (this.receivedPackages.Count() > 0)
            {
                this.receivedPackages.TryDequeue(out package);
            }

            this.ippLink.DataReceived += new EventHandler(this.DataReceiveHandler);
            DebugWriter.TraceWorkflow("Starting serial port", DebugWriter.DebugLevelOption.Normal);

            try
            {
                // A link failure is rethrown as UnableToOpenIppConnectionException and isOpen
                // stays false.
                this.ippLink.Open();
            }
            catch (Exception ex)
            {
                this.isOpen = false;
                throw new UnableToOpenIppConnectionException(ex);
            }

            this.isOpen = true;
            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);
            return;
        }

        /// <summary>
        /// Close communication stream
        /// </summary>
        public void Close()
        {
            // Waits for a running DataReceiveHandler to finish, detaches it, closes the link and
            // forgets all handshakes, so devices must handshake again after the next Open.
            DebugWriter.TraceWorkflow("", DebugWriter.DebugLevelOption.Normal);

            if (!this.isOpen)
            {
                DebugWriter.TraceWorkflow("Communication is already closed", DebugWriter.DebugLevelOption.Warning);
                return;
            }

            DebugWriter.TraceWorkflow(String.Format("Communication is in reading {0}", this.inReceiving), DebugWriter.DebugLevelOption.Normal);

            // Polls every 10 ms; the thread check lets Close be called from inside the handler,
            // for example by a NewIppPackage subscriber, without waiting on itself.
            while (this.inReceiving && this.receivingThread != Thread.CurrentThread)
            {
                Thread.Sleep(10);
            }

            DebugWriter.TraceWorkflow("Touching lock", DebugWriter.DebugLevelOption.Normal);

            // A new delegate for the same method and target compares equal, so this removes the
            // one added in Open.
            this.ippLink.DataReceived -= new EventHandler(this.DataReceiveHandler);
            this.ippLink.Close();

            // Without this, IsConnected would keep reporting devices from the closed session as
            // connected.
            this.connectionStatusTable.Clear();
            this.isOpen = false;

            DebugWriter.TraceWorkflow("Serial port closed", DebugWriter.DebugLevelOption.Normal);

            return;
        }
    }
}
