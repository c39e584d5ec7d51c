/*
 * Opens a serial instrument connection, wraps its channel in a BlackBoxChannelTaskSource, stores
 * both passwords on it and returns it to the caller.
 */
using Google.FlatBuffers;
using Ion.Sdk.Ici.Communication;
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici
{
    public static partial class Channel
    {
        public static partial class BlackBox
        {
            public static async Task<IBlackBoxChannelTaskSource> OpenAsync(string portName, int baudrate, bool isBluetoothConnection, int sendTimeout, int receiveTimeout, int retries, string blackBoxPassword, string highVoltagePassword)
            {
                InstrumentChannelTaskSource channel = await Serial.OpenAsync(portName, baudrate, isBluetoothConnection, sendTimeout, receiveTimeout, 3);
                // The as cast yields null when the serial channel is not an InstrumentChannel.
                var bbc = new BlackBoxChannelTaskSource(channel.Channel as InstrumentChannel);
                // The passwords are set through the internal IConfiguration view before returning,
                // so the caller receives a channel that already holds them.
                IConfiguration configuration = bbc;
                configuration.BlackBoxPassword = blackBoxPassword;
                configuration.HighVoltagePassword = highVoltagePassword;
                return bbc;
            }
        }
    }
}
