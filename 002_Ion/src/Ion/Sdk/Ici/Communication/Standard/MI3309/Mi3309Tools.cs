/*
 * Wraps single exchanges with the instrument over an IppConnection. Each method builds a command,
 * sends it through StandardTools or StandardInstrumentCommands and repackages the reply as a
 * CommandResult. The shouldCancelMethod delegate is passed down to every send, and a cancelled
 * send is reported through the WasCanceled flag instead of an exception. GetAutoTest also checks
 * the checksum of each reply line. UploadAutoTest sends a list of lines one command at a time and
 * stops at the first cancelled send.
 */
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ipp;
using System;
using System.Collections.Generic;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309
{
    internal static class Mi3309Tools
    {
        /// <summary>
        /// The reply lines are returned unchanged whether or not the send was cancelled; only the
        /// flag differs, so callers must check WasCanceled before relying on Value.
        /// </summary>
        public static CommandResult<IEnumerable<string>> GetInstrumentInfo
            (IppConnection ippConnection,
             Func<bool> shouldCancelMethod)
        {
            var command = Mi3102Utility.Commands.CreateGetInstrumentInfoCommand();
            var result = StandardTools.SendCommand(ippConnection, command, shouldCancelMethod);
            if (result.WasCanceled)
                return new CommandResult<IEnumerable<string>>(wasCanceled: true, result.Value);

            return new CommandResult<IEnumerable<string>>(wasCanceled: false, result.Value);
        }

        public static CommandResult<Int32> GetStoredMeasurementResultCount
            (IppConnection ippConnection,
             Func<bool> shouldCancelMethod)
        {
            return StandardInstrumentCommands.GetStoredResultCount(ippConnection, shouldCancelMethod);
        }

        public static CommandResult<IEnumerable<String>> ReadMeasurementResult
            (IppConnection ippConnection,
             Int32 number,
             Func<bool> shouldCancelMethod)
        {
            return StandardInstrumentCommands.ReadMeasurementResults(ippConnection, number, Encoding.UTF8, shouldCancelMethod);
        }

        /// <summary>
        /// Sends the read command for one stored position using UTF-8. A cancelled result is
        /// returned before any checksum check. If any line fails HasValidChecksum, or anything else
        /// throws while the lines are checked, the method throws
        /// InstrumentChannelCommunicationException.
        /// </summary>
        public static CommandResult<IEnumerable<String>> GetAutoTest(IppConnection ippConnection, Int32 number, Func<bool> shouldCancelMethod)
        {
            var encoding = Encoding.UTF8;
            var command = Mi3309Utility.Commands.CreateReadAutoTestCommand(number);
            var result = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);
            if (result.WasCanceled)
                return new CommandResult<IEnumerable<String>>(wasCanceled: true, result.Value);

            try
            {
                foreach (var line in result.Value)
                {
                    var ok = StandardInstrumentCommands.HasValidChecksum(line, encoding);
                    if (!ok)
                        throw new InstrumentChannelCommunicationException(default(Exception));
                }
            }
            catch (InstrumentChannelCommunicationException)
            {
                // Rethrown as is so that the exception raised for a bad checksum is not wrapped a
                // second time by the general catch below.
                throw;
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
            return new CommandResult<IEnumerable<string>>(wasCanceled: false, result.Value);
        }

        /// <summary>
        /// Returns true whenever the send finishes without being cancelled; the reply content is
        /// not inspected.
        /// </summary>
        public static CommandResult<bool> ClearAutoTestMemory(IppConnection ippConnection,
                                                              Func<bool> shouldCancelMethod)
        {
            var command = Mi3309Utility.Commands.CreateAutoTestClearAllCommand();
            var result = StandardTools.SendCommand(ippConnection, command, shouldCancelMethod);
            if (result.WasCanceled)
                return new CommandResult<bool>(wasCanceled: true, false);

            return new CommandResult<bool>(wasCanceled: false, true);
        }

        public static CommandResult<Boolean> UploadAutoTest
            (IppConnection ippConnection,
             List<String> lines,
             Encoding encoding,
             Func<bool> shouldCancelMethod)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                // Only the final line is created with isEnabled true. For example, with three
                // lines, indexes 0 and 1 get false and index 2 gets true. For an empty list
                // nothing is sent and the method reports success.
                var command = i < lines.Count - 1
                ? new FilteredCommand(lines[i], Encoding.UTF8, isEnabled: false)
                : new FilteredCommand(lines[i], Encoding.UTF8, isEnabled: true);

                bool ok = SendCommand(command);
                if (!ok)
                    return new CommandResult<Boolean>(wasCanceled: true, false);
            }

            return new CommandResult<Boolean>(wasCanceled: false, true);
            // Captures ippConnection, encoding and shouldCancelMethod from the enclosing method; a
            // false result means only that the send was cancelled.
            bool SendCommand(FilteredCommand command)
            {
                var result = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);
                if (result.WasCanceled)
                    return false;

                return true;
            }
        }
    }
}
