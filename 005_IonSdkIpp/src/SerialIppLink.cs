using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Ion.Sdk.Ipp
{
	/// <summary>
	/// Wrapper around a Serial.
	/// </summary>
	internal class SerialIppLink : IIppLink, IDisposable
	{
		private static DateTime lastPortCloseDateTime = DateTime.MinValue;

		/// <summary>
		/// Number of times to try and attempt to open 
		/// </summary>  
		internal int RetryCount { get; set; } = 3;

		private const int BUFFER_SIZE = 131072;
		private const int RECOMMENDED_BUFFER_SIZE = 10 * 10 * 1024;

		/// <summary>
		/// Time to wait for the serial port before opening it.
		/// </summary>
		private readonly int PRE_OPEN_DELAY = 0; // Units: miliseconds.

		/// <summary>
		/// Time to wait for the serial port after opening it.
		/// </summary>
		private readonly int POST_OPEN_DELAY = 0; // Units: miliseconds.

		/// <summary>
		/// Time to wait for the serial port before opening it.
		/// </summary>
		private readonly int PRE_OPEN_BLUETOOTH_DELAY = 750; // Units: miliseconds.

		/// <summary>
		/// Time to wait for the serial port after opening it.
		/// </summary>
		private readonly int POST_OPEN_BLUETOOTH_DELAY = 750; // Units: miliseconds.

		private bool disposed = false;

		private SerialPort serialPort;
		private bool isBluetoothConnection;

		/// <summary>
		/// Creates a new serial port.
		/// </summary>
		/// <param name="portName">The COM port name.</param>
		/// <param name="baudrate">The port baudrate.</param>
		/// <param name="isBluetoothConnection"><see langword="true"/> if a Bluetooth device.</param>
		/// <param name="writeTimeout">The write operation timeout in milliseconds. Default: 1s.</param>
		/// <param name="readTimeout">The read operation timeout in milliseconds. Default: 1s.</param>
		public SerialIppLink(string portName, int baudrate, bool isBluetoothConnection = false, int writeTimeout = 1000, int readTimeout = 1000)
		{
			DebugWriter.TraceWorkflow($"SerialIppLink(portName = {portName}, baudrate = {baudrate})", DebugWriter.DebugLevelOption.Normal);

			serialPort = new SerialPort(portName, baudrate, Parity.None, 8, StopBits.One)
			{
				WriteBufferSize = BUFFER_SIZE,
				ReadBufferSize = BUFFER_SIZE,
				Encoding = System.Text.Encoding.UTF8,
				ReadTimeout = readTimeout,
				WriteTimeout = writeTimeout,
			};

			this.isBluetoothConnection = isBluetoothConnection;
 
 			if (isBluetoothConnection)
 			{
 				PRE_OPEN_DELAY = 1;
 				POST_OPEN_DELAY = POST_OPEN_BLUETOOTH_DELAY;
 				DateTime now = DateTime.Now;
 				TimeSpan duration = now.Subtract(lastPortCloseDateTime);
 				if (duration.TotalMilliseconds < PRE_OPEN_BLUETOOTH_DELAY)
 				{
 					PRE_OPEN_DELAY = PRE_OPEN_BLUETOOTH_DELAY - Convert.ToInt32(duration.TotalMilliseconds);
 				}
 			}
 			else
 			{
 				PRE_OPEN_DELAY = 1;
 				POST_OPEN_DELAY = 1;
 			}
			DebugWriter.TraceWorkflow($"Created SerialIppLink()", DebugWriter.DebugLevelOption.Normal);
		}

		/// <summary>
		/// Reads the data received to the serial port.
		/// </summary>
		/// <param name="sender">Object which called the event.</param>
		/// <param name="e">Event args structure with the event information.</param>
		private void OnSerialPortDataReceived(object sender, SerialDataReceivedEventArgs e) { OnDataReceived(EventArgs.Empty); }

		/// <summary> Invoked whenever there is data to be read. </summary>
		public event EventHandler DataReceived;

		/// <summary>
		/// Gets the number of bytes in the Serial's receive buffer.
		/// </summary>
		/// <returns>The number of bytes in the received buffer.</returns>
		public int BytesToRead => serialPort.BytesToRead;

		/// <summary>
		/// Gets the recommended read buffer size.
		/// <para>
		/// NOTE: On Bluetooth interfaces, the recommended values
		/// are multiples of 8.
		/// On USB, they are powers of 2 (from 2048 to 32768).
		/// And using other serial interfaces, for example: COM1, COM2, RS-232 (Windows),
		/// the mentioned values do not apply the sizes are not restricted.
		/// </para>
		/// </summary>
		/// <param name="suggestedSize">The size suggested to be 'recommended not exceed'.</param>
		/// <returns>A recommended size to be used.</returns>
		public int GetRecommendedReadBufferSize(int suggestedSize)
		{
			return isBluetoothConnection ? DecodeBufferSize(suggestedSize) : Math.Min(suggestedSize, RECOMMENDED_BUFFER_SIZE);
		}

		public static int DecodeBufferSize(int bufferSizeIn)
		{
			if (bufferSizeIn <= 0x4000)
			{
				switch (bufferSizeIn)
				{
					case 0x2000:
						return 0x400;

					case 0x4000:
						return 0x800;
				}
			}
			else
			{
				switch (bufferSizeIn)
				{
					case 0x8000:
						return 0x2000;

					case 0xc000:
						return 0x6000;
				}
			}
			return bufferSizeIn;
		}

		/// <summary>
		/// Gets the recommended write buffer size.
		/// <para>
		/// NOTE: On Bluetooth interfaces, the recommended values
		/// are multiples of 8.
		/// On USB, they are powers of 2 (from 2048 to 32768) 
		/// And using other serial interfaces, for example: COM1, COM2, RS-232 (Windows),
		/// the mentioned values do not apply the sizes are not restricted.
		/// </para>
		/// </summary>
		/// <param name="suggestedSize">The size suggested to be 'recommended not exceed'.</param>
		/// <returns>A recommended size to be used.</returns>
		public int GetRecommendedWriteBufferSize(int suggestedSize)
		{
			return GetRecommendedReadBufferSize(suggestedSize);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		public void Dispose()
		{
			DebugWriter.TraceWorkflow($"SerialIppLink.Dispose().", DebugWriter.DebugLevelOption.Normal);
			Dispose(true);
			GC.SuppressFinalize(this);
			DebugWriter.TraceWorkflow($"Disposed SerialIppLink().", DebugWriter.DebugLevelOption.Normal);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">
		/// <see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed) return;

			if (disposing)
			{
				Close();
				serialPort.Dispose();
			}
			disposed = true;
		}

		/// <summary>
		/// Opens the serial port.
		/// </summary>
		public void Open()
		{
			int retryCount = Math.Max(1, RetryCount);
			Exception lastException = null;
			while (retryCount > 0)
			{
				try
				{
					DebugWriter.TraceWorkflow($"SerialIppLink.Open(). BEGIN", DebugWriter.DebugLevelOption.Normal);
					if (serialPort.IsOpen)
					{
						DebugWriter.TraceWorkflow($"SerialIppLink.Open() ALREADY IS OPEN", DebugWriter.DebugLevelOption.Warning);
						return;
					}
					DebugWriter.TraceWorkflow(string.Format("SerialIppLink.Open(). PRE_OPEN_DELAY = {0}", PRE_OPEN_DELAY), DebugWriter.DebugLevelOption.Normal);
					Thread.Sleep(PRE_OPEN_DELAY);
					DebugWriter.TraceWorkflow($"SerialIppLink.Open(). CALLING SerialPort.Open()", DebugWriter.DebugLevelOption.Normal);
					serialPort.Open();
					DebugWriter.TraceWorkflow($"SerialIppLink.Open(). CALLED SerialPort.Open()", DebugWriter.DebugLevelOption.Normal);
					DebugWriter.TraceWorkflow($"SerialIppLink.Open() POST_OPEN_DELAY = {POST_OPEN_DELAY}", DebugWriter.DebugLevelOption.Normal);
					Thread.Sleep(POST_OPEN_DELAY);
					break;
				}
				catch (Exception ex)
				{
					DebugWriter.TraceWorkflow($"SerialIppLink.Open() EXCEPTION. {ex.Message}", DebugWriter.DebugLevelOption.Normal);
					lastException = ex;
					retryCount--;
					continue;
				}
				
			}
			if (retryCount == 0)
			{
				throw lastException;
			}
			serialPort.DiscardInBuffer();              // Fix. The remains of a previous buffer in the input buffer produce wrong results.
			serialPort.DiscardOutBuffer();             // Fix. Nothing written before the call, but seen that it is good to guarantee the output buffer is empty.
			serialPort.DataReceived += OnSerialPortDataReceived;

			DebugWriter.TraceWorkflow($"SerialIppLink.Open() END", DebugWriter.DebugLevelOption.Normal);
		}

		/// <summary>
		/// Closes the serial port.
		/// </summary>
		public void Close()
		{
			DebugWriter.TraceWorkflow($"SerialIppLink.Close() BEGIN", DebugWriter.DebugLevelOption.Normal);
			if (!serialPort.IsOpen)
			{
				DebugWriter.TraceWorkflow($"SerialIppLink.Close() ALREADY IS CLOSED", DebugWriter.DebugLevelOption.Warning);
				return;
			}
			serialPort.DataReceived -= OnSerialPortDataReceived;
			serialPort.Close();
			if (isBluetoothConnection)
			{
				lastPortCloseDateTime = DateTime.Now;
			}
			DebugWriter.TraceWorkflow($"SerialIppLink.Close() END", DebugWriter.DebugLevelOption.Normal);
		}

		/// <summary>
		/// Writes a sequence of bytes to the serial port.
		/// </summary>
		/// <param name="buffer">The byte array to write.</param>
		/// <param name="offset">The offset into the array where data to be written begins.</param>
		/// <param name="count">The number of bytes to write.</param>
		public void Write(byte[] buffer, int offset, int count)
		{
			serialPort.Write(buffer, offset, count);
		}

		/// <summary>
		/// Reads a sequence of bytes from the serial port and returns the number of bytes read.
		/// </summary>
		/// <param name="buffer">The byte array where read data is stored.</param>
		/// <param name="offset">The offset into the array where data storage begins.</param>
		/// <param name="count">The maximum number of bytes to read.</param>
		/// <returns>The number of bytes that were read, or 0 if nothing was read.</returns>
		public int Read(byte[] buffer, int offset, int count)
		{
			return serialPort.Read(buffer, offset, count);
		}

		/// <summary>
		/// Invokes the <see cref="DataReceived"/> event.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> descriptor of the event args, in fact == <see cref="EventArgs.Empty"/>.</param>
		protected virtual void OnDataReceived(EventArgs e)
		{
			DataReceived?.Invoke(this, e);
		}
	}
}
