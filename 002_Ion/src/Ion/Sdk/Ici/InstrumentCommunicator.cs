/*
 * Builds an InstrumentChannel for an instrument reached over a serial port or Ethernet, or read
 * from a .ppp or .atmpx file. For serial and Ethernet, an IPP link and connection are opened,
 * instrument info is queried through the standard worker, and the protocol is decided from that
 * info's properties. A channel of the matching type is then built around the same connection. On
 * any failure the link and connection are disposed and the error is wrapped in
 * CommunicationChannelCreationException. The file methods only normalise and check the extension
 * before constructing their channel.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Padfx;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3108;
using Ion.Sdk.Ici.Communication.Standard.MI3295;
using Ion.Sdk.Ici.Communication.Standard.MI3309;
using Ion.Sdk.Ici.Communication.Standard.MI3310;
using Ion.Sdk.Ipp;
using Ion.Sdk.Logging;
using Serilog;

namespace Ion.Sdk.Ici
{
    internal static class InstrumentCommunicator
    {
        /// <summary>
        /// Runs the standard instrument-info worker over a connection that must already be open;
        /// the second constructor argument is passed as null.
        /// </summary>
        private static Task<InstrumentInfo> GetInstrumentInfo(IppConnection ippConnection)
        {
            var getInstrumentInfoWorker = new Communication.Standard.StandardGetInstrumentInfoWorker(ippConnection, null);

            return getInstrumentInfoWorker.ExecuteAsync();
        }

        /// <summary>
        /// Checks properties in a fixed order and returns at the first match. A License or
        /// InstrumentId property means IPP; otherwise a ProfileCode is mapped to an older
        /// instrument family; otherwise the result is Unknown. For example, info with no License or
        /// InstrumentId but a profile code that decodes to DeltaPat yields MI3309.
        /// </summary>
        private static ProtocolType DecodeCommunicationProtocol(InstrumentInfo ii)
        {
            if (ii.GetProperty(InstrumentInfo.KnownIds.License) != null)
            {
                return ProtocolType.Ipp;
            }

            var instrumentId = ii.GetProperty(InstrumentInfo.KnownIds.InstrumentId);
            if (instrumentId != null)
            {
                return ProtocolType.Ipp;
            }

            // Only reached when neither License nor InstrumentId is present, so profile-code
            // decoding never overrides IPP detection.
            var profileCode = ii.GetProperty(InstrumentInfo.KnownIds.ProfileCode);
            if (profileCode != null)
            {
                var logger = new Logger().ForContextMember(typeof(InstrumentCommunicator));
                logger.Debug("Profile Code={ProfileCode}; decoding instrument protocol based on profile code", profileCode.Value);

                var oldInstrumentFamilyId = InstrumentDecoderHelper.DecodeOldInstrumentFamilyFromProfileCode(profileCode.Value);
                // Families not listed here fall to Unknown, which GetCommunicationChannel turns
                // into a NotSupportedException.
                var protocolType = oldInstrumentFamilyId switch
                {
                    OldInstrumentFamilyId.EurotestXe => ProtocolType.MI3102,
                    OldInstrumentFamilyId.DeltaPat => ProtocolType.MI3309,
                    OldInstrumentFamilyId.StepContactMeter => ProtocolType.MI3295,
                    OldInstrumentFamilyId.VirtualAtXa => ProtocolType.MI3310,
                    OldInstrumentFamilyId.EurotestPv => ProtocolType.MI3108,
                    _ => ProtocolType.Unknown
                };

                return protocolType;
            }

            return ProtocolType.Unknown;
        }

        /// <summary>
        /// Queries the instrument, picks the protocol and wraps the same connection in the matching
        /// channel; the connection is handed to the channel and not disposed here.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object will be disposed later when the user dispose the protocol object.")]
        private static async Task<InstrumentChannel> GetCommunicationChannel(IppConnection ippConnection)
        {
            var instrumentInfo = await GetInstrumentInfo(ippConnection);
            var protocolType = DecodeCommunicationProtocol(instrumentInfo);
            switch (protocolType)
            {
                case ProtocolType.Ipp:
                    return new IppInstrumentChannel(ippConnection, instrumentInfo);

                case ProtocolType.MI3102:
                    return new Mi3102InstrumentChannel(ippConnection, instrumentInfo);

                case ProtocolType.MI3309:
                    return new Mi3309InstrumentChannel(ippConnection, instrumentInfo);

                case ProtocolType.MI3310:
                    return new MI3310InstrumentChannel(ippConnection, instrumentInfo);

                case ProtocolType.MI3295:
                    return new Mi3295InstrumentChannel(ippConnection, instrumentInfo);

                case ProtocolType.MI3108:
                    return new Mi3108InstrumentChannel(ippConnection, instrumentInfo);

                // The default label shares the Unknown branch, so any other enum value is logged
                // and reaches the throw after the switch.
                default:
                case ProtocolType.Unknown:
                    new Logger().ForContextMember(typeof(InstrumentCommunicator)).Error("Unknown protocol type");
                    break;
            }
            throw new NotSupportedException("Unknown protocol type");
        }

        /// <summary>
        /// Opens a serial IPP link, then identifies the instrument over it. The defaults are 115200
        /// baud, 10000 for both timeouts and 3 retries; the timeouts and retries go into the
        /// ChannelAddress used when opening the connection.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object will be disposed later when the user dispose the protocol object.")]
        internal static async Task<InstrumentChannel> CreateSerialCommunicationChannelAsync(string portname, int baudrate = 115200, bool isBluetoothConnection = false, int sendTimeout = 10000, int receiveTimeout = 10000, int retries = 3)
        {
            var logger = new Logger().ForContextMember(typeof(InstrumentCommunicator));
            // Declared outside the try so the catch block can dispose whatever was created before
            // the failure; either may still be null.
            SerialIppLink? ippLink = null;
            IppConnection? ippConnection = null;
            try
            {
                logger.Debug("Attempting creation of serial IPP link for {PortName} at {Baudrate} until ISB status bits is {IsBluetoothConnection}", portname, baudrate, isBluetoothConnection);
                var settings = new ChannelAddress(sendTimeout, receiveTimeout, retries);
                ippLink = new SerialIppLink(portname, baudrate, isBluetoothConnection, 1000, 1000);
                ippConnection = IppTools.CreateAndOpenIppConnection(ippLink, settings);
                var channel = await GetCommunicationChannel(ippConnection);
                logger.Information("Serial IPP link successfully created");
                return channel;
            }
            catch (Exception ex)
            {
                // Any failure, including an unknown protocol, disposes both objects. The error is
                // rethrown wrapped with the port name and baud rate, so callers see only
                // CommunicationChannelCreationException.
                ippLink?.Dispose();
                ippConnection?.Dispose();
                logger.Error(ex, "Failed to create IPP link for {PortName} at {Baudrate}", portname, baudrate);
                throw new CommunicationChannelCreationException(portname, baudrate, ex);
            }
        }

        /// <summary>
        /// Accepts a path with no extension, adding .ppp, or one ending exactly in .ppp. The
        /// comparison is ordinal and case-sensitive, so any other spelling is rejected. Only the
        /// extension check sits inside the try, so exceptions from the channel constructor
        /// propagate unwrapped.
        /// </summary>
        internal static InstrumentChannel CreatePadfxCommunicationChannel(string fileNamePath)
        {
            var logger = new Logger().ForContextMember(typeof(InstrumentCommunicator));
            try
            {
                var extension = Path.GetExtension(fileNamePath);
                // A null path also lands here, since Path.GetExtension returns null for null
                // input, and becomes ".ppp".
                if (string.IsNullOrEmpty(extension))
                {
                    fileNamePath += ".ppp";
                }
                else if (extension != ".ppp")
                {
                    logger.Error("Invalid padfx file extention {Ext}", extension);
                    throw new CommunicationChannelCreationException(fileNamePath, null);
                }
            }
            catch (CommunicationChannelCreationException ex)
            {
                // Logs and rethrows unchanged, so the exception raised for a bad extension is not
                // wrapped a second time by the general handler below.
                logger.Error(ex, "Failed to create padfx channel");
                throw;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to create padfx channel");
                // Any other exception from the extension check is wrapped together with the path.
                throw new CommunicationChannelCreationException(fileNamePath, ex);
            }
            logger.Information("Padfx channel successfully created");
            return new PadfxInstrumentChannel(fileNamePath);
        }

        /// <summary>
        /// Follows the same flow as the serial method, but over an EthernetIppLink to the given
        /// host and port, with the same timeout and retry defaults.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object will be disposed later when the user dispose the protocol object.")]
        internal static async Task<InstrumentChannel> CreateEthernetCommunicationChannelAsync(string hostNameOrAddress, int portNumber, int sendTimeout = 10000, int receiveTimeout = 10000, int retries = 3)
        {
            var logger = new Logger().ForContextMember(typeof(InstrumentCommunicator));
            EthernetIppLink? ippLink = null;
            IppConnection? ippConnection = null;

            try
            {
                logger.Debug("Attempting to create ethernet IPP link to {Host} on port {Port}", hostNameOrAddress, portNumber);
                var settings = new ChannelAddress(sendTimeout, receiveTimeout, retries);
                ippLink = new EthernetIppLink(hostNameOrAddress, portNumber);
                ippConnection = IppTools.CreateAndOpenIppConnection(ippLink, settings);

                var channel = await GetCommunicationChannel(ippConnection);
                logger.Information("Ethernet IPP link to {Host} on port {Port} successfully created", hostNameOrAddress, portNumber);
                return channel;
            }
            catch (Exception ex)
            {
                // Cleanup mirrors the serial path; the wrapping exception carries the host and
                // port instead of port name and baud rate.
                ippLink?.Dispose();
                ippConnection?.Dispose();
                logger.Error(ex, "Failed to create IPP link to {Host} on port {Port}", hostNameOrAddress, portNumber);
                throw new CommunicationChannelCreationException(hostNameOrAddress, portNumber, ex);
            }
        }

        /// <summary>
        /// Works like the padfx method but with .atmpx, compared case-insensitively, so ".ATMPX" is
        /// accepted while ".ppp" is rejected.
        /// </summary>
        internal static InstrumentChannel CreateAtmpxCommunicationChannel(string fileNamePath)
        {
            var logger = new Logger().ForContextMember(typeof(InstrumentCommunicator));
            try
            {
                var extension = Path.GetExtension(fileNamePath);
                if (string.IsNullOrEmpty(extension))
                {
                    // A path without an extension gets .atmpx appended, so "data" becomes
                    // "data.atmpx".
                    fileNamePath += ".atmpx";
                }
                else if (string.Compare(extension, ".atmpx", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    logger.Error("Invalid atmpx file extention {Ext}", extension);
                    throw new CommunicationChannelCreationException(fileNamePath, null);
                }
            }
            catch (CommunicationChannelCreationException ex)
            {
                logger.Error(ex, "Failed to create atmpx channel");
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the padfx handler, this log entry also records the file path.
                logger.Error(ex, "Failed to create atmpx channel from file {FileName}", fileNamePath);
                throw new CommunicationChannelCreationException(fileNamePath, ex);
            }
            // Created after the try, so constructor exceptions are neither logged here nor
            // wrapped.
            var channel = new AtmpxChannel(fileNamePath);
            logger.Information("Atmpx channel successfully created");
            return channel;
        }
    }
}
