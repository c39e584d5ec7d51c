using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Standard;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ipp;

internal static class StandardInstrumentCommands
{
    /// <summary>
    /// A private dictionary mapping an encoding name to its <seealso cref="System.Text.Encoding"/> object.
    /// </summary>
    private static readonly Lazy<Dictionary<string, Encoding>> EncodingMapper = new Lazy<Dictionary<string, Encoding>>(() => new Dictionary<string, Encoding>(StringComparer.OrdinalIgnoreCase)
    {
        { EncodingName.ansi_1252, Encoding.GetEncoding(1252) },
        { EncodingName.win_1250, Encoding.GetEncoding(1250) },
        { "WIN-1250", Encoding.GetEncoding(1250) },
        { "Latin2-Win1250", Encoding.GetEncoding(1250) },
        { "Latin1-Win1252", Encoding.GetEncoding(1252) },
        { "Latin1Half-Win1252", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC", Encoding.GetEncoding(1252) },
        { "WIN1252", Encoding.GetEncoding(1252) },
        { "Latin1-Win1252/WEC", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/EE", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/FR", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/GB".ToUpper(), Encoding.GetEncoding(1252) },
        { "Latin2-Win1252/WEC/ES".ToUpper(), Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/HR", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/IT", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/PL", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/PT", Encoding.GetEncoding(1252) },
        { "Win-1250/WEC/EE", Encoding.GetEncoding(1250) },
        { "Win-1250/WEC/HR", Encoding.GetEncoding(1250) },
        { "Latin1-Win1252/WEC/IT", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/LT", Encoding.GetEncoding(1252) },
        { "Unknown-Win1250", Encoding.GetEncoding(1250) },
        { "Latin2-Win1252/WEC/PT", Encoding.GetEncoding(1252) },
        { "Unknown-Win1252", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/ES", Encoding.GetEncoding(1252) },
        { "Win-1250/WEC/SK", Encoding.GetEncoding(1250) },
        { "Latin1Half-Win1252/WEC/PT", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/TR", Encoding.GetEncoding(1254) },
        { "Win-1251/WEC/RU", Encoding.GetEncoding(1251) },
        { "Win-1251/WEC/BG", Encoding.GetEncoding(1251) },
        { "Win-1253/WEC/GR", Encoding.GetEncoding(1253) },
        { "Win-1252/WEC/FR/UI", Encoding.GetEncoding(1252) },
        { "Win-1252/WEC/FR/BE", Encoding.GetEncoding(1252) }
    });

    static StandardInstrumentCommands()
    {
        StandardUtility.RegisterEncodingProvider();
    }

    /// <summary>
    /// Validates a string and its 4 hexadecimal CRC16 when the user pattern is xxx_1234.
    /// </summary>
    /// <param name="toValidate">the string (and CRC16) to validate</param>
    /// <param name="encoding">the string encoding</param>
    /// <returns>true if CRC succeeds</returns>
    internal static bool HasValidChecksum(string toValidate, Encoding encoding)
    {
        var split = new[] { '_' };
        var data = toValidate.Split(split);

        if (toValidate.Contains("_")
            && data.Length > 1)
        {
            Crc16 crc;
            var isSucceed = false;

            crc = new Crc16();
            var crcStart = toValidate.LastIndexOf('_');
            var crcToCompare = crc.CalculateCrc16(encoding.GetBytes(toValidate.Substring(0, crcStart)));
            isSucceed = string.CompareOrdinal(toValidate.Substring(crcStart + 1), crcToCompare.ToString("X4")) == 0;
            return isSucceed;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Sends the get info command and returns its result.
    /// </summary>
    /// <param name="ippConnection">open IPP connection</param>
    /// <param name="stopEvent">method used to get if the command has been canceled</param>
    /// <returns>the get info command result</returns>
    public static CommandResult<IEnumerable<string>> GetInfo(IppConnection ippConnection, Func<bool> stopEvent)
    {
        var result = StandardUtility.Commands.CreateAndSendGetInfoCommand(ippConnection, stopEvent);

        return result.WasCanceled ? new CommandResult<IEnumerable<string>>(true, result.Value) : new CommandResult<IEnumerable<string>>(false, result.Value);
    }

    /// <summary>
    /// Gets the guide stored measurement result count.
    /// </summary>
    /// <param name="ippConnection">open IPP connection</param>
    /// <param name="stopEvent">whether or not the command has been canceled</param>
    /// <returns>the result count</returns>
    public static CommandResult<int> GetStoredResultCount(IppConnection ippConnection, Func<bool> stopEvent)
    {
        int result = 0;

        var command = Mi3102Utility.Commands.CreateGetStoredMeasurementResultCount();
        var dataResult = StandardTools.SendCommand(ippConnection, command, stopEvent);
        if (dataResult.WasCanceled)
        {
            return new CommandResult<int>(true, result);
        }

        try
        {
            result = int.Parse(dataResult.Value.First());
        }
        catch (Exception ex)
        {
            throw new InstrumentChannelCommunicationException(ex);
        }

        return new CommandResult<int>(false, result);
    }

    /// <summary>
    /// Gets the guide stored measurement name count.
    /// </summary>
    /// <param name="ippConnection">open IPP connection</param>
    /// <param name="stopEvent">whether or not the command has been canceled</param>
    /// <returns>the name count</returns>
    public static CommandResult<int> GetStoredNameCount(IppConnection ippConnection, Func<bool> stopEvent)
    {
        int result = 0;

        var command = Mi3102Utility.Commands.CreateGetStoredMeasurementNameCount();
        var dataResult = StandardTools.SendCommand(ippConnection, command, stopEvent);
        if (dataResult.WasCanceled)
        {
            return new CommandResult<int>(true, result);
        }

        try
        {
            result = int.Parse(dataResult.Value.First());
        }
        catch (Exception ex)
        {
            throw new InstrumentChannelCommunicationException(ex);
        }

        return new CommandResult<int>(false, result);
    }

    /// <summary>
    /// Reads a guide stored measurement result.
    /// </summary>
    /// <param name="ippConnection">open IPP connection</param>
    /// <param name="resultIndex">index of the stored result to read</param>
    /// <param name="encoding">the encoding used in the device</param>
    /// <param name="stopEvent">whether or not the command has been canceled</param>
    /// <returns>the result</returns>
    public static CommandResult<IEnumerable<string>> ReadMeasurementResults(IppConnection ippConnection, int resultIndex, Encoding encoding, Func<bool> stopEvent)
    {
        var command = Mi3102Utility.Commands.CreateReadMeasurementResultCommand(resultIndex);
        var dataResult = StandardTools.SendCommand(ippConnection, command, encoding, stopEvent);
        if (dataResult.WasCanceled)
        {
            return new CommandResult<IEnumerable<string>>(true, dataResult.Value);
        }

        try
        {
            foreach (var data in dataResult.Value)
            {
                bool isCrcValid;
                isCrcValid = HasValidChecksum(data, encoding);

                if (!isCrcValid)
                {
                    throw new InstrumentChannelCommunicationException((Exception)null);
                }
            }
        }
        catch (InstrumentChannelCommunicationException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new InstrumentChannelCommunicationException(ex);
        }

        return new CommandResult<IEnumerable<string>>(false, dataResult.Value);
    }

    /// <summary>
    /// Reads a guide stored measurement name.
    /// </summary>
    /// <param name="ippConnection">open IPP connection</param>
    /// <param name="resultIndex">index of the stored name to read</param>
    /// <param name="encoding">the encoding used in the device</param>
    /// <param name="stopEvent">whether or not the command has been canceled</param>
    /// <returns>the name</returns>
    public static CommandResult<string> ReadMeasurementName(IppConnection ippConnection, int resultIndex, Encoding encoding, Func<bool> stopEvent)
    {
        var command = Mi3102Utility.Commands.CreateReadMeasurementNameCommand(resultIndex);
        var dataResult = StandardTools.SendCommand(ippConnection, command, encoding, stopEvent);
        if (dataResult.WasCanceled)
        {
            return new CommandResult<string>(true, string.Empty);
        }

        string result;
        try
        {
            result = dataResult.Value.First();

            var isCrcValid = HasValidChecksum(result, encoding);

            if (!isCrcValid)
            {
                throw new InstrumentChannelCommunicationException((Exception)null);
            }
        }
        catch (InstrumentChannelCommunicationException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new InstrumentChannelCommunicationException(ex);
        }

        return new CommandResult<string>(false, result);
    }

    /// <summary>
    /// Clears the guide internal measurement memory.
    /// </summary>
    /// <param name="ippConnection">open IPP connection</param>
    /// <param name="stopEvent">whether or not the command has been canceled</param>
    /// <returns>true the command was canceled, otherwise false</returns>
    public static CommandResult<bool> ClearInternalMemory(IppConnection ippConnection, Func<bool> stopEvent)
    {
        var command = Mi3102Utility.Commands.CreateClearInternalMemoryCommand();
        var dataResult = StandardTools.SendCommand(ippConnection, command, stopEvent);
        if (dataResult.WasCanceled)
        {
            return new CommandResult<bool>(true, false);
        }

        return new CommandResult<bool>(false, true);
    }

    /// <summary>
    /// Sends the guide structures to the device.
    /// </summary>
    /// <param name="ippConnection">open IPP connection</param>
    /// <param name="allStructures">the guide structures to send</param>
    /// <param name="encoding">the encoding used to send the structures</param>
    /// <param name="stopEvent">whether or not the command has been canceled</param>
    /// <returns>true when the structures were sent, false when the command was canceled</returns>
    public static CommandResult<bool> UploadStructure(IppConnection ippConnection, string allStructures, Encoding encoding, Func<bool> stopEvent)
    {
        var command = Mi3102Utility.Commands.CreateUploadStructureCommand(allStructures);
        var dataResult = StandardTools.SendCommand(ippConnection, command, encoding, stopEvent);
        if (dataResult.WasCanceled)
        {
            return new CommandResult<bool>(true, false);
        }

        return new CommandResult<bool>(false, true);
    }

    /// <summary>
    /// Gets guide supported <seealso cref="System.Text.Encoding" /> by name.
    /// </summary>
    /// <param name="encodingName">an encoding name supported by guide</param>
    /// <returns>the corresponding encoding</returns>
    internal static Encoding GetEncoding(string encodingName)
    {
        StandardUtility.RegisterEncodingProvider();
        if (!EncodingMapper.Value.ContainsKey(encodingName))
        {
            System.Diagnostics.Debug.WriteLine("Encoding table not supported for name: " + encodingName + ". UTF8 used by default.");
            return Encoding.UTF8;
        }

        return EncodingMapper.Value[encodingName];
    }
}
