/*
 * Helper calls for MI3108-specific commands, each built by MI3108Utility.Commands and sent through
 * StandardTools.SendCommand with the caller's encoding and cancel check. Every method maps a
 * canceled send to a CommandResult whose first argument is true and whose value is a default
 * (false, 0 or empty). The PV module methods pair up: ClearPVModules then SendPVModule for
 * uploading, and GetNumberOfPVModules then GetPVModule for downloading. EnableFastMode and
 * UploadStructure serve project uploads. In the two read methods, errors while parsing replies are
 * rethrown as InstrumentChannelCommunicationException.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ipp;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108
{
    internal static class MI3108Tools
    {
        public static CommandResult<bool> EnableFastMode(
            IppConnection ippConnection,
            bool enable,
            Encoding encoding,
            Func<bool> shouldCancelMethod
        )
        {
            var command = MI3108Utility.Commands.CreateEnableFastModeCommand(enable);
            CommandResult<System.Collections.Generic.IEnumerable<string>> commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                return new CommandResult<bool>(true, false);
            }

            // The reply is not inspected, so any send that was not canceled counts as success.
            return new CommandResult<bool>(false, true);
        }

        public static CommandResult<bool> UploadStructure(
            IppConnection ippConnection,
            string line,
            Encoding encoding,
            Func<bool> shouldCancelMethod
        )
        {
            var command = MI3108Utility.Commands.CreateUploadStructureCommand(line, encoding);
            CommandResult<System.Collections.Generic.IEnumerable<string>> commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                return new CommandResult<bool>(true, false);
            }

            // GetValueOrDefault turns a missing error level into 0, so only a non-zero reported
            // error level makes the value false.
            return new CommandResult<bool>(false, commandResult.ErrorLevel.GetValueOrDefault() == 0);
        }

        public static CommandResult<int> GetNumberOfPVModules(IppConnection ippConnection, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            var command = MI3108Utility.Commands.CreateGetNumberOfPVModulesCommand();
            var commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);
            if (commandResult.WasCanceled)
            {
                return new CommandResult<int>(true, 0);
            }

            try
            {
                // The count is the text before the first ';' of the first reply line, so "12;..."
                // gives 12.
                var line = commandResult.Value.First();
                var splittedLine = line.Split(';');
                var numberString = splittedLine[0];
                return new CommandResult<int>(false, int.Parse(numberString));
            }
            catch (InstrumentChannelCommunicationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        public static CommandResult<string> GetPVModule(IppConnection ippConnection, int number, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            var command = MI3108Utility.Commands.CreateGetPVModuleCommand(number);
            var commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                return new CommandResult<string>(true, string.Empty);
            }

            try
            {
                var getPvModuleResult = commandResult.Value.First();
                // The first reply line is returned only when Mi3102Tools.IsCrcOk accepts it; a
                // failed check throws with no inner exception.
                if (!Mi3102Tools.IsCrcOk(getPvModuleResult, encoding))
                {
                    throw new InstrumentChannelCommunicationException((Exception)null);
                }

                return new CommandResult<string>(false, getPvModuleResult);
            }
            catch (InstrumentChannelCommunicationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InstrumentChannelCommunicationException(e);
            }
        }

        public static CommandResult<bool> SendPVModule(IppConnection ippConnection, int number, string line, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            var command = MI3108Utility.Commands.CreateSendPVModuleCommand(number);
            var commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);
            if (commandResult.WasCanceled)
            {
                return new CommandResult<bool>(true, false);
            }

            // Sending a module is a two-step exchange: the numbered command goes first, then after
            // a 200 ms pause the raw line is sent as its own FilteredCommand.
            Thread.Sleep(200);

            command = new FilteredCommand(line, null, null, true);
            commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                return new CommandResult<bool>(true, false);
            }

            // Neither reply is checked, so the value is true whenever neither send was canceled.
            return new CommandResult<bool>(false, true);
        }

        public static CommandResult<bool> ClearPVModules(IppConnection ippConnection, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            var command = MI3108Utility.Commands.CreateClearPVModulesCommand();
            var commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);
            if (commandResult.WasCanceled)
            {
                return new CommandResult<bool>(true, false);
            }

            // As with EnableFastMode, success here only means the send was not canceled.
            return new CommandResult<bool>(false, true);
        }
    }
}
