/*
 * Builds and parses framed IPP packages. Serialize writes a start marker, the subclass command
 * byte, four addressing bytes, a packet id character, optional subclass data, an optional CRC
 * trailer and an end marker; the byte-array constructor reads the same layout back. The CRC
 * trailer is '!' followed by four uppercase hex ASCII digits from Crc16, computed over every byte
 * before the separator, including the start marker. Subclasses supply the command, extra data and
 * acknowledge flag, and PacketId can be changed after construction because Serialize reads it to
 * pick the id character and decide whether to append a CRC. While parsing, a wrong or absent CRC
 * is recorded in CrcStatus rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ipp
{
    /// <summary>
    /// Base IPP package class forming the common base of all packages.
    /// </summary>
    internal abstract class BaseIppPackage : IIppPackage
    {
        #region ParseException Class

        /// <summary>
        /// Thrown by the parsing constructor when the frame is too short or lacks its start or end
        /// marker; it keeps the received bytes in a private field.
        /// </summary>
        public class ParseException : Exception
        {
            private byte[] serializedPackage;

            public ParseException(byte[] serializedPackage)
                : base("Could not split serialized data into header and data sections.")
            {
                this.serializedPackage = serializedPackage;
            }
        }

        #endregion

        #region CrcException Class

        /// <summary>
        /// Carries the offending bytes like ParseException; the parsing constructor reports CRC
        /// problems through CrcStatus instead.
        /// </summary>
        public class CrcException : Exception
        {
            private byte[] serializedPackage;

            public CrcException(byte[] serializedPackage)
                : base("The CRC does not match the calculated CRC")
            {
                this.serializedPackage = serializedPackage;
            }
        }

        #endregion

        #region PackageType Enum

        /// <summary>
        /// None is the enum default and has no wire character, so only Zero, One and NoAck can be
        /// serialized or parsed.
        /// </summary>
        public enum PacketTypeId
        {
            None,
            Zero,
            One,
            NoAck,
        }

        #endregion

        #region CrcStatusType Enum

        /// <summary>
        /// Only the parsing constructor sets Invalid or Missing; packages built from field values
        /// start as Valid.
        /// </summary>
        public enum CrcStatusType
        {
            Valid,
            Invalid,
            Missing,
        }

        #endregion

        #region Constants

        /// <summary>
        /// The parsing constructor compares against this constant directly, while MinPackageSize
        /// exposes it to subclasses.
        /// </summary>
        private const int MIN_PACKAGE_SIZE = 8;
        private const char CRC_SEPARATOR_VALUE = '!';
        public const char PACKAGE_START_VALUE = '~';
        public const char PACKAGE_END_VALUE = '^';

        #endregion

        private char fromDevice;
        private char toDevice;
        private char srcPort;
        private char dstPort;
        private PacketTypeId packetId;
        private CrcStatusType crcStatus;

        #region Properties

        protected abstract char Command { get; }
        protected abstract byte[] AdditionalData { get; }
        public abstract bool DemandAcknowledge { get; }

        #endregion

        #region Functions

        public abstract IList<byte> GetContent();
        #endregion

        /// <summary>
        /// Converts the logical packet id to the char to send in the package.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private char fromPacketId(PacketTypeId value)
        {
            // The check reads the packetId field, and any value not matched below, such as None,
            // makes Serialize throw ArgumentException.
            if (packetId == PacketTypeId.One)
                return '1';
            else if (packetId == PacketTypeId.Zero)
                return '0';
            else if (packetId == PacketTypeId.NoAck)
                return 'N';

            throw new ArgumentException("Packet ID must be either 0, 1, or NoAck.");
        }

        /// <summary>
        ///  Converts a char, sent in a IPP package, to the corresponding logical packet id.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private PacketTypeId toPacketId(char value)
        {
            // An unknown character throws ArgumentException, not ParseException, so callers
            // parsing received data must handle both.
            if (value == '1')
                return PacketTypeId.One;
            else if (value == '0')
                return PacketTypeId.Zero;
            else if (value == 'N')
                return PacketTypeId.NoAck;

            throw new ArgumentException("Packet ID must be either '0', '1' or 'N'");
        }

        /// <summary>
        /// Property to override to create specific minimum package size.
        /// </summary>
        protected virtual int MinPackageSize
        {
            get { return MIN_PACKAGE_SIZE; }
        }

        /// <summary>
        /// Calculates the CRC16 for the given buffer with content.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected byte[] GetCrc16(IList<byte> data)
        {
            Crc16 crc16 = new Crc16();
            uint crcInt = crc16.CalculateCrc16(data);
            // "X4" always gives four uppercase hex digits, e.g. 0x1A2B becomes "1A2B" and then the
            // ASCII bytes 0x31 0x41 0x32 0x42, matching the four CRC bytes the parser reads.
            return Encoding.UTF8.GetBytes(crcInt.ToString("X4"));
        }

        #region Properties

        public char FromDevice
        {
            get { return fromDevice; }
        }

        public char ToDevice
        {
            get { return toDevice; }
        }

        public char SrcPort
        {
            get { return srcPort; }
        }

        public char DstPort
        {
            get { return dstPort; }
        }

        public PacketTypeId PacketId
        {
            get { return packetId; }
            set { packetId = value; }
        }

        public CrcStatusType CrcStatus
        {
            get { return crcStatus; }
        }

        #endregion

        /// <summary>
        /// Serizalizes the current IPP package instance to be transferred
        /// by an IPP communication port.
        /// </summary>
        /// <returns></returns>
        public byte[] Serialize()
        {
            List<byte> byteList = new List<byte>();

            byteList.Add((byte)PACKAGE_START_VALUE);

            // Each char is cast to byte, so only its low eight bits reach the wire.
            byteList.Add((byte)Command);
            byteList.Add((byte)fromDevice);
            byteList.Add((byte)toDevice);
            byteList.Add((byte)srcPort);
            byteList.Add((byte)dstPort);
            byteList.Add((byte)fromPacketId(packetId));

            // A null AdditionalData means the frame has no payload between the packet id and the
            // trailer.
            if (AdditionalData != null)
                byteList.AddRange(AdditionalData);

            // NoAck packages get no CRC trailer, so the end marker follows the payload directly.
            if (PacketId != PacketTypeId.NoAck)
            {
                // The CRC covers the list as it stands, from the start marker through the payload,
                // before the separator is added; the parsing constructor hashes the same span.
                byte[] crcInt = GetCrc16(byteList);

                byteList.Add((byte)CRC_SEPARATOR_VALUE);
                byteList.AddRange(crcInt);
            }

            byteList.Add((byte)PACKAGE_END_VALUE);

            return byteList.ToArray();
        }

        #region Constructors
        /// <summary>
        /// Common parameterized constructor for creating an IPP package
        /// from scratch given the main values. Makes it avaiable for all
        /// classes.
        /// </summary>
        /// <param name="fromDevice"></param>
        /// <param name="toDevice"></param>
        /// <param name="srcPort"></param>
        /// <param name="dstPort"></param>
        public BaseIppPackage(char fromDevice, char toDevice, char srcPort, char dstPort)
        {
            this.fromDevice = fromDevice;
            this.toDevice = toDevice;
            this.srcPort = srcPort;
            this.dstPort = dstPort;
            // New packages start with id Zero and a Valid CRC status because they were not
            // received.
            this.packetId = PacketTypeId.Zero;
            this.crcStatus = CrcStatusType.Valid;
        }

        /// <summary>
        /// Parameterized constructor for creating an IPP package from a
        /// serialized package that has been received.
        /// </summary>
        /// <param name="serializedPackage"></param>
        /// <exception cref="ParseException"></exception>
        public BaseIppPackage(byte[] serializedPackage)
        {
            // The frame must be longer than eight bytes; a framed package with CRC and no payload
            // is 13 bytes.
            if (serializedPackage.Length <= MIN_PACKAGE_SIZE)
                throw new ParseException(serializedPackage);

            if (serializedPackage[0] != PACKAGE_START_VALUE || serializedPackage[serializedPackage.Length - 1] != PACKAGE_END_VALUE)
                throw new ParseException(serializedPackage);

            // Index 1 holds the command byte, which the base class does not store; the addressing
            // fields sit at fixed offsets 2 to 5.
            fromDevice = (char)serializedPackage[2];
            toDevice = (char)serializedPackage[3];
            srcPort = (char)serializedPackage[4];
            dstPort = (char)serializedPackage[5];
            packetId = toPacketId((char)serializedPackage[6]);

            var byteList = serializedPackage.ToList();

            // A CRC trailer puts '!' six bytes from the end: in a 13-byte frame the separator is
            // at index 7, the hex digits at 8 to 11 and '^' at 12.
            if (serializedPackage[serializedPackage.Length - 1 - 5] == CRC_SEPARATOR_VALUE)
            {
                var receivedCrc16 = byteList.GetRange(serializedPackage.Length - 1 - 4, 4);
                // Takes the first Length minus 6 bytes, indices 0 to 6 in the 13-byte example,
                // which is exactly what Serialize hashed.
                var serializedPackageWithoutCrc = byteList.GetRange(0, byteList.Count - 1 - 5);
                var calculatedCrc16 = GetCrc16(serializedPackageWithoutCrc).ToList();

                // The comparison is byte by byte on ASCII hex digits, so a sender using lowercase
                // digits would be marked Invalid.
                if (receivedCrc16.SequenceEqual(calculatedCrc16))
                    crcStatus = CrcStatusType.Valid;
                else
                {
                    crcStatus = CrcStatusType.Invalid;
                    DebugWriter.TraceCommunication("CRC16 454c0a91 NOT OK!",
                        DebugWriter.CommunicationOption.IncomingPackets,
                        DebugWriter.DebugLevelOption.Warning);
                }
            }
            else
            {
                // Frames without a separator at that position, such as NoAck packages, are still
                // accepted, only flagged as Missing.
                crcStatus = CrcStatusType.Missing;
                DebugWriter.TraceCommunication("CRC16 4c9f2c4e missing!",
                    DebugWriter.CommunicationOption.IncomingPackets,
                    DebugWriter.DebugLevelOption.Warning);
            }
        }
        #endregion
    }
}
