/*
 * Writes timestamped trace lines for two channels, communication and workflow. Each channel is
 * gated by settings for enablement and debug level, and communication is also gated by packet
 * direction or raw data. In direct mode each line is appended by opening the channel's file on
 * every call. Otherwise the static constructor starts one background thread per channel, and
 * callers only enqueue the line and signal that thread's event. Each thread keeps its file open,
 * drains its queue when signalled and flushes after a second with no signal.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Ion.Sdk.Ipp
{
	internal static class DebugWriter
	{
		private static Settings settings;
		private static Thread writeCommunicationThread;
		private static Thread writeWorkflowThread;
		private static ConcurrentQueue<string> writeCommunicationQueue;
		private static ConcurrentQueue<string> writeWorkflowQueue;
		private static AutoResetEvent writeCommunicationQueueEvent;
		private static AutoResetEvent writeWorkflowQueueEvent;

		public enum CommunicationOption
		{
			IncomingPackets = 0,
			OutgoingPackets,
			IncomingRawData
		}

		public enum DebugLevelOption
		{
			Normal = 0,
			Warning,
			Error
		}

		/// <summary>
		/// Settings are read once here; queues, events and threads exist only when Direct is false,
		/// which Trace checks again before using them. Each event is assigned before its thread
		/// starts, because the thread waits on it at once. A swallowed failure can leave settings
		/// null, after which later calls throw inside their own try blocks and write nothing.
		/// </summary>
		static DebugWriter()
		{
			try
			{
				settings = Settings.Instance;

				if (!settings.Trace.Direct)
				{
					writeCommunicationQueue = new ConcurrentQueue<string>();

					writeCommunicationThread = new Thread(WriteCommunicationThread);
					writeCommunicationThread.IsBackground = true;
					writeCommunicationQueueEvent = new AutoResetEvent(false);
					writeCommunicationThread.Start();

					writeWorkflowQueue = new ConcurrentQueue<string>();

					writeWorkflowThread = new Thread(WriteWorkflowThread);
					writeWorkflowThread.IsBackground = true;
					writeWorkflowQueueEvent = new AutoResetEvent(false);
					writeWorkflowThread.Start();
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns true only when the message's option matches its own flag enabled in the
		/// communication settings.
		/// </summary>
		private static bool IsCommunicationOptionAllowed(CommunicationOption communicationOption, Settings.TraceCommunicationSettings traceCommunicationSettings)
		{
			if (communicationOption == CommunicationOption.IncomingPackets
				&& traceCommunicationSettings.IncomingPackets)
			{
				return true;
			}

			if (communicationOption == CommunicationOption.OutgoingPackets
				&& traceCommunicationSettings.OutgoingPackets)
			{
				return true;
			}

			if (communicationOption == CommunicationOption.IncomingRawData
				&& traceCommunicationSettings.IncomingRawData)
			{
				return true;
			}

			return false;
		}

		private static bool IsDebugLevelAllowed(DebugLevelOption debugLevelOption, Settings.DebugLevelSettings debugLevelSettings)
		{
			if (debugLevelOption == DebugLevelOption.Normal
				&& debugLevelSettings.ShowNormal)
			{
				return true;
			}

			if (debugLevelOption == DebugLevelOption.Warning
				&& debugLevelSettings.ShowWarnings)
			{
				return true;
			}

			if (debugLevelOption == DebugLevelOption.Error
				&& debugLevelSettings.ShowErrors)
			{
				return true;
			}

			return false;
		}

		private static string DebugLevelOptionToString(DebugLevelOption debugLevelOption)
		{
			switch (debugLevelOption)
			{
				case DebugLevelOption.Error:
					return "Error: ";
				case DebugLevelOption.Warning:
					return "Warning: ";
				case DebugLevelOption.Normal:
					return "";
				default:
					return "";
			}
		}

		/// <summary>
		/// Direct-mode write: opens the file in append mode for each line and closes it at once; a
		/// null or empty file name writes nothing, and I/O errors are dropped.
		/// </summary>
		private static void WriteLine(string fileName, string text)
		{
			try
			{
				if (!String.IsNullOrEmpty(fileName))
				{
					using (var streamWriter = new StreamWriter(fileName, true))
					{
						streamWriter.WriteLine(text);
					}
				}
			}
			catch
			{
			}
		}

		private static string FormTraceMessage(string text)
		{
			// Prefixes local time as day-month-year with hours, minutes, seconds and milliseconds,
			// then ": " and the text.
			return DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff") + ": " + text;
		}

		private static void Trace(string text, string fileName, ConcurrentQueue<string> queue, AutoResetEvent resetEvent)
		{
			var message = FormTraceMessage(text);

			if (settings.Trace.Direct)
			{
				WriteLine(fileName, message);
			}
			else
			{
				// Enqueue comes before Set so the woken writer finds the line; a Set while the
				// writer is draining makes its next wait return at once.
				queue.Enqueue(message);
				resetEvent.Set();
			}
		}

		/// <summary>
		/// Runs for the life of the thread: a signal within 1000 ms drains the whole queue into the
		/// open writer, and a timeout flushes it, so buffered lines reach the file about a second
		/// after traffic pauses. Any exception ends the loop and the thread.
		/// </summary>
		private static void WriteToFileLoop(string fileName, ConcurrentQueue<string> queue, AutoResetEvent resetEvent)
		{
			try
			{
				using (var streamWriter = new StreamWriter(fileName, true))
				{
					string text;

					while (true)
					{
						if (resetEvent.WaitOne(1000))
						{
							while (queue.TryDequeue(out text))
							{
								streamWriter.WriteLine(text);
							}
						}
						else
						{
							streamWriter.Flush();
						}
					}
				}
			}
			catch
			{
			}
		}

		private static void WriteCommunicationThread()
		{
			WriteToFileLoop(settings.Trace.Communication.FileName, writeCommunicationQueue, writeCommunicationQueueEvent);
		}

		private static void WriteWorkflowThread()
		{
			WriteToFileLoop(settings.Trace.Workflow.FileName, writeWorkflowQueue, writeWorkflowQueueEvent);
		}

		/// <summary>
		/// Applies three gates in order: channel enabled, debug level shown, communication option
		/// allowed. A level prefix such as "Warning: " sits between the timestamp and the text.
		/// </summary>
		public static void TraceCommunication(string text, CommunicationOption communicationOption, DebugLevelOption debugLevelOption = DebugLevelOption.Normal)
		{
			try
			{
				if (settings.Trace.Communication.Enabled)
				{
					if (IsDebugLevelAllowed(debugLevelOption, settings.Trace.Communication.DebugLevel))
					{
						if (IsCommunicationOptionAllowed(communicationOption, settings.Trace.Communication))
						{
							Trace(DebugLevelOptionToString(debugLevelOption) + text, settings.Trace.Communication.FileName, writeCommunicationQueue, writeCommunicationQueueEvent);
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Works like TraceCommunication without the option gate, using the workflow file, queue
		/// and event.
		/// </summary>
		public static void TraceWorkflow(string text, DebugLevelOption debugLevelOption = DebugLevelOption.Normal)
		{
			try
			{
				if (settings.Trace.Workflow.Enabled)
				{
					if (IsDebugLevelAllowed(debugLevelOption, settings.Trace.Workflow.DebugLevel))
					{
						Trace(DebugLevelOptionToString(debugLevelOption) + text, settings.Trace.Workflow.FileName, writeWorkflowQueue, writeWorkflowQueueEvent);
					}
				}
			}
			catch
			{
			}
		}
	}
}
