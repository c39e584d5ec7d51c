namespace Ion.Sdk.Ici
{
    using Ion.Sdk.Idi;
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;

    public static partial class Channel
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static Channel.IDebugger debugger = null;


        /// <summary>
        /// This is internal, so only code inside this assembly can attach a debugger; it is null
        /// until something assigns it.
        /// </summary>
        internal static Channel.IDebugger Debugger { get => debugger; set => debugger = value; }



        public static class Settings
        {
            /// <summary>
            ///     Applies choice between serial or multi-Ethernet client communication for data transfer.
            /// 
            ///     Tip: Client multi-Ethernet is recommended for latency or high data rate communication and
            ///     avoids various tx/rx timeout issues or failures experienced with client serial communication.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private static TransferMode transferMode;
            /// <summary>
            /// This is a plain static field with no locking; a change affects channels that read it
            /// afterwards and is shared across the whole process.
            /// </summary>
            public static TransferMode DataTransferMode
            {
                get
                {
                    return transferMode;
                }
                set
                {
                    transferMode = value;
                }
            }
        }


        public static class Serial
        {
            /// <summary>
            /// Opens the asynchronous. Specifying -1 for <paramref name="receiveTimeout" /> or <paramref name="sendTimeout" /> disables timeouts.
            /// </summary>
            /// <param name="portName">Name of the port.</param>
            /// <param name="baudrate">The baudrate. E.g. 9600,19200,28800,38400,57600,76400,115200 and 230400 baud.</param>
            /// <param name="isBluetoothConnection">If true, apply specialized handling for reliable data transfer support via a Bluetooth serial connection.</param>
            /// <param name="sendTimeout">Send timeout in milliseconds.</param>
            /// <param name="receiveTimeout">Receive timeout in milliseconds.</param>
            /// <param name="retries">Maximum transmit retries. Typically three.</param>
            /// <returns></returns>
            public static async Task<InstrumentChannelTaskSource> OpenAsync(string portName, int baudrate = 115200, bool isBluetoothConnection = false, int sendTimeout = 10 * 1000, int receiveTimeout = 10 * 1000, int retries = 3)
            {
                // The timeouts are in milliseconds and are passed through unchanged; the defaults
                // give 10 * 1000 = 10000 ms, and -1 disables a timeout as the summary states.
                InstrumentChannel instrumentChannel = await InstrumentCommunicator.CreateSerialCommunicationChannelAsync(portName, baudrate, isBluetoothConnection, sendTimeout, receiveTimeout, retries);

                // The returned task source wraps the channel, and the caller owns it and must
                // dispose it to close the port.
                return new InstrumentChannelTaskSource(instrumentChannel);
            }


            public static Task<InstrumentChannelTaskSource> OpenAsync(ISerialConnectionInfo connection, int sendTimeout = 10 * 1000, int receiveTimeout = 10 * 1000, int retries = 3)
            {
                // This overload copies the port, speed and Bluetooth flag from the connection info
                // and applies the same timeout and retry defaults as the explicit overload. A null
                // connection throws before any channel is opened.
                return Channel.Serial.OpenAsync(connection.Port, connection.Speed, connection.IsBluetoothConnection, sendTimeout, receiveTimeout, retries);
            }
        }


        public static class Ethernet
        {
            /// <summary>
            /// Opens the ethernet channel asynchronous. Specifying -1 for <paramref name="receiveTimeout" /> or <paramref name="sendTimeout" /> disables timeouts.
            /// </summary>
            /// <param name="hostNameOrAddress"></param>
            /// <param name="portNumber"></param>
            /// <param name="sendTimeout">Send timeout in milliseconds.</param>
            /// <param name="receiveTimeout">Receive timeout in milliseconds.</param>
            /// <param name="retries">Maximum transmit retries. Typically three.</param>
            /// <returns></returns>
            public static async Task<InstrumentChannelTaskSource> OpenAsync(string hostNameOrAddress, int portNumber, int sendTimeout = 10 * 1000, int receiveTimeout = 10 * 1000, int retries = 3)
            {
                // The host may be a name or an address; the port, timeouts and retries are passed
                // through unchanged.
                InstrumentChannel instrumentChannel = await InstrumentCommunicator.CreateEthernetCommunicationChannelAsync(hostNameOrAddress, portNumber, sendTimeout, receiveTimeout, retries);

                // The caller owns the returned task source and must dispose it to release the
                // network link.
                return new InstrumentChannelTaskSource(instrumentChannel);
            }


            public static Task<InstrumentChannelTaskSource> OpenAsync(IEthernetConnectionInfo connection, int sendTimeout = 10 * 1000, int receiveTimeout = 10 * 1000, int retries = 3)
            {
                // This overload copies the address and port from the connection info and delegates
                // to the explicit overload; a null connection throws before any channel is
                // created.
                return Channel.Ethernet.OpenAsync(connection.Address, connection.Port, sendTimeout, receiveTimeout, retries);
            }
        }


        public static class Padfx
        {
            public interface ILegacyReadOnlyChannel
            {
                Task<Workspace> DownloadWorkspace();
            }


            /// <summary>
            /// This call does not dispose the channel; the caller owns the returned source and must
            /// dispose it to release the file.
            /// </summary>
            public static InstrumentChannelTaskSource Open(string fileNamePath)
            {
                return new InstrumentChannelTaskSource(InstrumentCommunicator.CreatePadfxCommunicationChannel(fileNamePath));
            }


            /// <summary>
            ///     Reads a 1200-RFX workspace file asynchronously.
            /// </summary>
            /// <param name="fileNamePath"></param>
            /// <returns></returns>
            public static async Task<Workspace> ReadAsync(string fileNamePath)
            {
                // The channel is disposed when this block exits, including when the download
                // throws, so the file link is released once the workspace has been read.
                using (InstrumentChannelTaskSource instrumentChannel = Channel.Padfx.Open(fileNamePath))
                {
                    Workspace workspace = await instrumentChannel.DownloadWorkspaceAsync();

                    return workspace;
                }
            }


            /// <summary>
            ///    Writes a 1200-RFX workspace (*.patx native extensible protocol file) asynchronously.
            /// </summary>
            /// <param name="workspace"></param>
            /// <param name="fileNamePath"></param>
            /// <returns></returns>
            public static async Task WriteAsync(Workspace workspace, string fileNamePath)
            {
                // The upload is awaited before the using block ends, so the file channel is
                // disposed only after the write has finished or failed.
                using (InstrumentChannelTaskSource instrumentChannel = Open(fileNamePath))
                {
                    await instrumentChannel.UploadWorkspace(workspace);
                }
            }
        }



        public static partial class Atmpx
        {
            /// <summary>
            /// The caller owns the returned source and must dispose it to release the file.
            /// </summary>
            public static InstrumentChannelTaskSource Open(string fileNamePath)
            {
                return new InstrumentChannelTaskSource(InstrumentCommunicator.CreateAtmpxCommunicationChannel(fileNamePath));
            }


            /// <summary>
            ///     Reads an workspace file asynchronously.
            /// </summary>
            /// <returns></returns>
            public static async Task<AutoSequenceGroup> ReadAsync(string fileNamePath)
            {
                // The await sits inside the using block so the channel stays open until the
                // download has completed; returning the task without awaiting would dispose the
                // channel while it is still reading.
                using (InstrumentChannelTaskSource instrumentChannel = Channel.Atmpx.Open(fileNamePath))
                {
                    return await instrumentChannel.DownloadAutoSequenceGroupAsync();
                }
            }


            /// <summary>
            ///     Writes an auto sequence group file.
            /// </summary>
            /// <returns></returns>
            public static async Task WriteAsync(AutoSequenceGroup autoSequenceGroup, string fileNamePath, CancellationToken? cancellationToken = null)
            {
                using (InstrumentChannelTaskSource instrumentChannel = Channel.Atmpx.Open(fileNamePath))
                {
                    await instrumentChannel.UploadAutoSequenceGroup(autoSequenceGroup, cancellationToken);
                }
            }
        }
    }
}
