/*
 * Carries IPP bytes over a TCP connection. Open creates the client and starts a background thread
 * that reads the socket into a shared byte list and raises DataReceived after each chunk. Read
 * drains that list from the front under its lock, while Write sends straight to the socket stream.
 * After a failure, both the reader thread and Write try to rebuild the connection unless a close
 * was requested. Close sets that flag, closes the socket so the blocking read ends, waits for the
 * thread and clears the client so Open can start again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace Ion.Sdk.Ipp {
	internal class EthernetIppLink : IIppLink, IDisposable {

		private const int READ_BUFFER_SIZE = (int) 0xB680;
		private const int WRITE_BUFFER_SIZE = (int) 0xB680;

		private bool disposed;

		private object closeLocker = new object();
		/// <summary>
		/// Has its own lock because the reader thread checks it while Open or Close on other
		/// threads change it.
		/// </summary>
		private bool IsCloseRequest {
			get {
				lock (closeLocker) {
					return isCloseRequest;
				}
			}
			set {
				lock (closeLocker) {
					isCloseRequest = value;
				}
			}
		}

		private TcpClient tcpClient;
		private object clientLocker = new object();

		private void SetupTcpClient() {
			tcpClient = new TcpClient(hostNameOrAddress, portNumber);
			{
				// Nagle batching stays on, and the OS socket buffers are set to twice the per-call
				// chunk size.
				tcpClient.NoDelay = false;
				tcpClient.ReceiveBufferSize = (int) 0xB680 * 2;
				tcpClient.SendBufferSize = (int) 0xB680 * 2;
			}
		}

		private string hostNameOrAddress;
		private int portNumber;

		private Thread receivingThread;

		private object receivedDataLocker = new object();
		private List<byte> receivedData;

		private bool isCloseRequest;

		public EthernetIppLink(string hostNameOrAddress, int portNumber) {
			receivedData = new List<byte>((int) 0xB680 * 5);
			this.hostNameOrAddress = hostNameOrAddress;
			this.portNumber = portNumber;
		}

		/// <summary>
		/// Loops until the peer closes (a read of zero bytes), a close was requested, or
		/// reconnecting throws. A failed read waits 100 ms and reconnects only if the client
		/// reports it is no longer connected; otherwise the loop simply retries.
		/// </summary>
		private void ReceivingData() {
			byte[] buffer = new byte[(int) 0xB680];
			while (true) {
				int bytesRead = 0;
				try {
					bytesRead = tcpClient.GetStream()
					              .Read(
						              buffer, 0,
						              buffer.Length
					              );
					if (bytesRead == 0) {
						break;
					}
				} catch (Exception) {
					Thread.Sleep(100);
					lock (clientLocker) {
						if (IsCloseRequest || tcpClient == null) {
							break;
						}
						if (!tcpClient.Connected) {
							tcpClient.Close();
							try {
								SetupTcpClient();
							} catch (Exception) {
								break;
							}
						}
					}
				}

				// Raised once per chunk, after the data lock is released.
				if (bytesRead > 0) {
					lock (receivedDataLocker) {
						receivedData.AddRange(
							buffer.Take(bytesRead)
						);
					}

					OnDataReceived(EventArgs.Empty);
				}
			}
		}

		protected virtual void Dispose(bool disposing) {
			if (!disposed) {
				if (disposing) {
					Close();
				}

				disposed = true;
			}
		}

		protected virtual void OnDataReceived(EventArgs e) {
			DataReceived?.Invoke(this, e);
		}

		public event EventHandler DataReceived;

		public int BytesToRead {
			get {
				lock (receivedDataLocker) {
					return receivedData.Count;
				}
			}
		}

		public int RecommendedReadBufferSize => (int) 0xB680;
		public int RecommendedWriteBufferSize => (int) 0xB680;

		public int GetRecommendedReadBufferSize(int suggestedSize)
			=> Math.Min(suggestedSize, (int) 0xB680);

		public int GetRecommendedWriteBufferSize(int suggestedSize)
			=> Math.Min(suggestedSize, (int) 0xB680);

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Closing the socket ends the reader's blocking Read, and the set flag stops it from
		/// reconnecting. The join is skipped when Close runs on the reader thread itself, for
		/// example from a DataReceived handler, so the thread never waits on itself.
		/// </summary>
		public void Close() {
			lock (clientLocker) {
				if (tcpClient == null) {
					return;
				}

				IsCloseRequest = true;
				tcpClient.Close();
			}

			if (receivingThread != Thread.CurrentThread) {
				receivingThread.Join();
			}

			// Nulled only after the join, so the reader loop has ended before the client
			// disappears.
			lock (clientLocker) {
				tcpClient = null;
			}
		}

		public void Open() {
			lock (clientLocker) {
				// Open does nothing while a client exists. Bytes left from an earlier session are
				// dropped before the new reader starts.
				if (tcpClient == null) {
					IsCloseRequest = false;

					lock (receivedDataLocker) {
						receivedData.Clear();
					}

					SetupTcpClient();

					receivingThread = new Thread(ReceivingData);
					receivingThread.IsBackground = true;
					receivingThread.Start();
				}
			}
		}

		/// <summary>
		/// Copies at most count bytes from the front of the list: with count 10 and 4 buffered, it
		/// returns 4 and empties the list. It returns 0 without waiting when nothing is buffered.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count) {
			int bytesRead;
			lock (receivedDataLocker) {
				bytesRead = Math.Min(count, receivedData.Count);
				Array.Copy(
					receivedData.Take(count).ToArray(),
					0, buffer, offset, bytesRead
				);

				receivedData.RemoveRange(0, bytesRead);
			}

			return bytesRead;
		}

		public void Write(byte[] buffer, int offset, int count) {
			// The pre-decrement gives three attempts (3, 2, 1). After each failure it waits 100 ms
			// and reconnects if disconnected; an exception from SetupTcpClient propagates.
			int writeTriesCount = 4;
			while (--writeTriesCount > 0) {
				try {
					tcpClient.GetStream().Write(buffer, offset, count);
					return;
				} catch (Exception) {
					Thread.Sleep(100);
					lock (clientLocker) {
						if (IsCloseRequest || tcpClient == null) {
							break;
						}
						if (!tcpClient.Connected) {
							tcpClient.Close();
							SetupTcpClient();
						}
					}
				}
			}

			// Reached when every attempt fails or a close was requested.
			throw new System.IO.IOException(p.ao("", 60028));
		}
	}
}
