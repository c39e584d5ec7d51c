using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici
{
	/// <summary>
	/// Provides extension methods which apply to the <see cref="IConnectionInfo" /> type.
	/// </summary>
	public static class ConnectionInfoExtensions
	{
		/// <summary>
		/// Opens the instrument channel to the instrument.</summary>
		/// <param name="connection">Connection Parameters.</param>
		/// <param name="sendTimeout">Push command send timeout in milliseconds.</param>
		/// <param name="receiveTimeout">Pull response receive timeout in milliseconds.</param>
		/// <param name="retries">Number of response receive retries.</param>
		/// <returns>An awaitable task which returns an <see cref="InstrumentChannelTaskSource" />.</returns>
		/// <exception cref="ArgumentOutOfRangeException">sendTimeout is less than Timeout.Infinite (-1).</exception>
		/// <exception cref="ArgumentOutOfRangeException">receiveTimeout is less than Timeout.Infinite (-1).</exception>
		/// <exception cref="ArgumentOutOfRangeException">retries is less than zero.</exception>
		/// <exception cref="NotSupportedException">Connection type is not supported.</exception>
		public static Task<InstrumentChannelTaskSource> OpenAsync(this IConnectionInfo connection, int sendTimeout = 1000, int receiveTimeout = 15000, int retries = 1)
		{
			if (connection is ISerialConnectionInfo serialConnection)
				return Channel.Serial.OpenAsync(serialConnection, sendTimeout, receiveTimeout, retries);
			else if (connection is IEthernetConnectionInfo ethernetConnection)
				return Channel.Ethernet.OpenAsync(ethernetConnection, sendTimeout, receiveTimeout, retries);
			else
				throw new NotSupportedException("Connection type is not supported.");
		}
	}
}
