/*
 * Extension methods on IppConnection that each build a command from
 * Mi3108CommandFactory.ResponseFactory (or a FilteredCommand), send it through
 * StandardTools.SendCommand with the caller's encoding and cancellation callback, and wrap the
 * outcome in a CommandResult. Every method checks WasCanceled right after each send and then
 * returns early with true as the first constructor argument and an empty or default value.
 * EstablishCommunication and GetInstrumentStatus read the response text and turn any failure into
 * InstrumentChannelCommunicationException. InitializeProtocol sends two commands in a fixed order,
 * with a pause between them.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Standard;
using Ion.Sdk.Ipp;

internal static class ChannelCommands
{
    /// <summary>
    /// When not cancelled, the result is always true; the response and its error level are not
    /// inspected.
    /// </summary>
    public static CommandResult<bool> ConfigureDebugging(
        this IppConnection connection, bool isEnabled, 
        Encoding encoding, Func<bool> hasBeenCancelled)
    {
        var command = Mi3108CommandFactory.ResponseFactory.ForFlag(isEnabled);
        var result = StandardTools.SendCommand(connection, command, encoding, hasBeenCancelled);
        if (result.WasCanceled)
        {
            return new CommandResult<bool>(true, false);
        }

        return new CommandResult<bool>(false, true);
    }

    public static CommandResult<bool> ConfigureExperimentFiles (
        this IppConnection connection, string fileStem,
        Encoding encoding, Func<bool> hasBeenCancelled)
    {
        var command = Mi3108CommandFactory.ResponseFactory.BuildCrcTag (fileStem, encoding);
        var result = StandardTools.SendCommand (connection, command, encoding, hasBeenCancelled);
        if (result.WasCanceled)
        {
            return new CommandResult<bool> (true, false);
        }

        // Succeeds only when the error level is 0. A null error level also becomes 0 through
        // GetValueOrDefault, so a missing level counts as success.
        return new CommandResult<bool> (false, result.ErrorLevel.GetValueOrDefault() == 0);
    }

    public static CommandResult<int> EstablishCommunication(
        this IppConnection connection, Encoding encoding, 
        Func<bool> hasBeenCancelled)
    {
        var command = Mi3108CommandFactory.ResponseFactory.Empty();
        var result = StandardTools.SendCommand(connection, command, encoding, hasBeenCancelled);
        if (result.WasCanceled)
        {
            return new CommandResult<int>(true, 0);
        }
        try
        {
            // Parses the first response line up to its first ';', e.g. "12;OK" gives 12; with no
            // ';' the whole line is parsed. An empty response makes First throw, and a non-numeric
            // field makes int.Parse throw; both are wrapped below.
            string responseString = result.Value.First();
            string[] responseSplit = responseString.Split (';');
            string r_string = responseSplit[0];
            return new CommandResult<int> (false, int.Parse (r_string));
        }
        catch (InstrumentChannelCommunicationException)
        {
            // This catch must come before the general one so already-typed exceptions are rethrown
            // as they are, not wrapped a second time.
            throw;
        }
        catch (Exception exception)
        {
            throw new InstrumentChannelCommunicationException(exception);
        }
    }

    public static CommandResult<string> GetInstrumentStatus(
        this IppConnection connection, int timeOut, Encoding encoding, 
        Func<bool> hasBeenCancelled)
    {
        var command = Mi3108CommandFactory.ResponseFactory.FromValueSuccess(timeOut);
        var result = StandardTools.SendCommand(connection, command, encoding, hasBeenCancelled);
        if (result.WasCanceled)
        {
            return new CommandResult<string>(true, String.Empty);
        }
        try
        {
            var status = result.Value.First();
            // The first response line must carry a valid checksum. A failure throws with a null
            // inner exception, and the catch just below rethrows it unchanged.
            if (!StandardInstrumentCommands.HasValidChecksum(status, encoding))
            {
                throw new InstrumentChannelCommunicationException(null);
            }

            return new CommandResult<string>(false, status);
        }
        catch (InstrumentChannelCommunicationException)
        {
            throw;
        }
        catch (Exception exception)
        {
            throw new InstrumentChannelCommunicationException(exception);
        }
    }

    public static CommandResult<bool> InitializeProtocol(
        this IppConnection connection, int timeoutMilliseconds, 
        string expectedResponse,
        Encoding encoding, Func<bool> hasBeenCancelled)
    {
        var command = Mi3108CommandFactory.ResponseFactory.FromValueFailure(timeoutMilliseconds);
        var result = StandardTools.SendCommand(
            connection, command, encoding, hasBeenCancelled);
        if (result.WasCanceled)
        {
            return new CommandResult<bool>(true, false);
        }

        // Blocks the calling thread for 200 ms before the second command; hasBeenCancelled is not
        // polled during this wait.
        Thread.Sleep(200);

        command = new FilteredCommand(
            expectedResponse, null, null, true);
        result = StandardTools.SendCommand (connection, command, encoding, hasBeenCancelled);
        if (result.WasCanceled)
        {
            return new CommandResult<bool> (true, false);
        }

        // True is returned only after both sends finish without cancellation.
        return new CommandResult<bool>(false, true);
    }
    public static CommandResult<bool> ResetInstrument(
        this IppConnection connection, Encoding encoding, 
        Func<bool> hasBeenCancelled)
    {
        var command = Mi3108CommandFactory.ResponseFactory.Default();
        var result = StandardTools.SendCommand(connection, command, encoding, hasBeenCancelled);
        if (result.WasCanceled)
        {
            return new CommandResult<bool>(true, false);
        }

        return new CommandResult<bool>(false, true);
    }
}
