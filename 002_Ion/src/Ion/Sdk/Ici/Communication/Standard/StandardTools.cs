/*
 * Sends one text command over an IPP connection and gathers the text replies until an
 * end-of-communication line, a filter match or a cancel request. Failures of any kind leave as
 * InstrumentChannelCommunicationException, so callers handle one exception type.
 */
namespace Ion.Sdk.Ici.Communication.Standard
{
    using Ion.Sdk.Ipp;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    internal static class StandardTools
    {
        public static CommandResult<IEnumerable<string>> SendCommand(IppConnection ippConnection, FilteredCommand command, Func<bool> shouldCancelMethod)
        {
            return SendCommand(ippConnection, command, Encoding.UTF8, shouldCancelMethod);
        }
        public static CommandResult<IEnumerable<string>> SendCommand(IppConnection ippConnection, FilteredCommand command, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            try
            {
                var canceled = false;
                var list = new List<string>();
                // IsEnabled also goes into the package. When it is false, the package is still
                // sent but no reply is read, so the result is an empty list with a null code.
                var package = IppPackageHelper.CreateTextualPackage(command.Serialize(), encoding, command.IsEnabled);
                // A nonzero status from the connection counts as failure.
                if (ippConnection.SendPackage(package) != 0)
                {
                    throw new InstrumentChannelCommunicationException();
                }

                int? code = null;
                if (command.IsEnabled)
                {
                    while (true)
                    {
                        // Cancellation is polled before each receive, so it takes effect between
                        // replies. The lines already gathered are returned with canceled set.
                        if (shouldCancelMethod != null)
                        {
                            if (shouldCancelMethod())
                            {
                                canceled = true;

                                if (canceled)
                                {
                                    break;
                                }
                            }
                        }

                        if (ippConnection.ReceivePackage(out IIppPackage receivePackage) != 0)
                        {
                            throw new InstrumentChannelCommunicationException();
                        }

                        // A reply whose package type differs from the one sent is skipped without
                        // ending the loop.
                        if (receivePackage.GetType() != package.GetType())
                        {
                            continue;
                        }

                        var line = IppPackageHelper.ConvertByteListToText(receivePackage.GetContent(), encoding).Trim();
                        // A trimmed line equal to one of the end texts ends the loop and is not
                        // added. If it also matches the end regex, its first group is parsed as
                        // the reply code; otherwise the code stays null.
                        if (StandardUtility.Replies.END_OF_COMMUNICATION_TEXTS.Any(reply => reply == line))
                        {
                            var regex = new Regex(StandardUtility.Replies.END_OF_COMMUNICATION_REGEX);
                            var match = regex.Match(line);
                            var result = match.Success;
                            if (result)
                            {
                                code = int.Parse(match.Groups[1].Value);
                            }

                            break;
                        }

                        list.Add(line);

                        // The filter sees the whole list after each added line. For example, a
                        // filter returning list.Count >= 1 stops after the first reply.
                        if (command.Filter != null && command.Filter(list))
                        {
                            break;
                        }
                    }
                }

                return new CommandResult<IEnumerable<string>>(canceled, list, code);
            }
            catch (InstrumentChannelCommunicationException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // Anything else, including a failed int.Parse of the reply code, is wrapped in
                // InstrumentChannelCommunicationException.
                throw new InstrumentChannelCommunicationException(exception);
            }
        }
    }
}
