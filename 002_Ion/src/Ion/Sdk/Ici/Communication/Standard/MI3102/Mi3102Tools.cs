/*
 * Provides the individual instrument commands used by the upload and download workers, each
 * wrapped in a CommandResult that carries a canceled flag and a value. Commands are built by
 * Mi3102Utility.Commands and sent through StandardTools.SendCommand with the caller's cancel
 * callback. A canceled send returns early with a default or raw value and skips all parsing. Text
 * read back is checked line by line against an optional CRC suffix, and parse or CRC failures
 * surface as InstrumentChannelCommunicationException. A lazily built table maps the instrument's
 * language string to the encoding used for sending and receiving text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102
{
    /// <summary>
    /// Miscellaneous helper tools for use in MI3102 communication
    /// </summary>
    internal static class Mi3102Tools
    {
        #region Lazy Properties

        /// <summary>
        /// The static constructor creates the Lazy but does not run its factory; the encodings are
        /// created on the first Value access, which happens after RegisterEncodingProvider has run
        /// below.
        /// </summary>
        static Mi3102Tools()
        {
            encodingLazy = new Lazy<Dictionary<string, System.Text.Encoding>>(() =>
            {
                // Keys are matched exactly and case-sensitively by the default comparer. Adding a
                // duplicate key would make the dictionary initializer throw on first use.
                Dictionary<string, System.Text.Encoding> encodings = new Dictionary<string, System.Text.Encoding>() {
                { "ENGLISH", System.Text.Encoding.GetEncoding(1252)},
                { "SLOVENSKO", System.Text.Encoding.GetEncoding(1250) },
                {"SLOVENŠČINA", System.Text.Encoding.GetEncoding(1250) },
                {"SLOVENSKY", System.Text.Encoding.GetEncoding(1250) },
                {"DEUTSCH", System.Text.Encoding.GetEncoding(1252) },
                {"ESPANOL", System.Text.Encoding.GetEncoding(1252) },
                {"ESPA?OL", System.Text.Encoding.GetEncoding(1252) },
                {"ESPAŃOL", System.Text.Encoding.GetEncoding(1252)},
                {"PORTUGUS", System.Text.Encoding.GetEncoding(1252)},
                {"PORTUGUĘS", System.Text.Encoding.GetEncoding(1252)},
                {"PORTUGU?S", System.Text.Encoding.GetEncoding(1252)},
                {"Portuguese".ToUpper(), System.Text.Encoding.GetEncoding(1252)},
                {"Portugal".ToUpper(), System.Text.Encoding.GetEncoding(1252)},
                {"FRANCAIS", System.Text.Encoding.GetEncoding(1252)},
                {"DANSK", System.Text.Encoding.GetEncoding(1252) },
                {"NORSK", System.Text.Encoding.GetEncoding(1252) },
                {"SVENSKA", System.Text.Encoding.GetEncoding(1252) },
                {"HUNGARIAN", System.Text.Encoding.GetEncoding(1250) },
                {"MAGYAR", System.Text.Encoding.GetEncoding(1250) },
                {"NEDERLANDS", System.Text.Encoding.GetEncoding(1252) },
                {"SUOMI", System.Text.Encoding.GetEncoding(1252)},
                {"POLSKI", System.Text.Encoding.GetEncoding(1250) },
                {"ITALIANO", System.Text.Encoding.GetEncoding(1252) },
                {"ITALIAN", System.Text.Encoding.GetEncoding(1252) },
                {"TURKCE", System.Text.Encoding.GetEncoding(1254) },
                {"ČESKY", System.Text.Encoding.GetEncoding(1250) },
                {"ÍSLENSKA", System.Text.Encoding.GetEncoding(1252) },
                {"úéřáň", System.Text.Encoding.GetEncoding(1255) },
                {"ĐÓŃŃĘČÉ", System.Text.Encoding.GetEncoding(1251) },
                {"РУССКИЙ", System.Text.Encoding.GetEncoding(1251) },
                {"ĹËËÇÍÉĘÁ", System.Text.Encoding.GetEncoding(1253) },
                {"TELVEREN_DEUTSCH", System.Text.Encoding.GetEncoding(1252) },
                {"TELVEREN_ENGLISH", System.Text.Encoding.GetEncoding(1252) },
                };
                return encodings;
            });

            StandardUtility.RegisterEncodingProvider();
        }

        /// <summary>
        /// Holds the language-to-encoding table; it is built once on first use.
        /// </summary>
        private static Lazy<Dictionary<string, Encoding>> encodingLazy;

        #endregion
        /// <summary>
        /// Returns true for a line without the ";!" marker. Otherwise the CRC16 of the text before
        /// the marker, encoded with the given encoding, must match the text after it exactly.
        /// </summary>
        internal static bool IsCrcOk(string lineWithCrc, System.Text.Encoding encoding)
        {
            // If there is no CRC, we return true
            if (!lineWithCrc.Contains(";!"))
            {
                return true;
            }

            // ";!" contains no regex metacharacters, so this splits on the literal marker. Only
            // the first two pieces are used.
            string[] crcSplit = Regex.Split(lineWithCrc, ";!");
            var crc = new Crc16();
            // The bytes depend on the encoding, so the same line can produce a different CRC under
            // a different language encoding.
            ushort crcValue = crc.CalculateCrc16(encoding.GetBytes(crcSplit[0]));

            // The CRC is formatted as four uppercase hex digits with an ordinal comparison: a
            // value of 0x1A2B must be followed by exactly "1A2B", and "1a2b" or "1A2B " fails.
            if (string.CompareOrdinal(crcSplit[1], crcValue.ToString("X4")) == 0)
            {
                return true;
            }
            return false;
        }

        public static CommandResult<IEnumerable<string>> GetInstrumentInfo(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            // Re-wraps the get-info result, keeping its canceled flag and value unchanged.
            var result = StandardUtility.Commands.CreateAndSendGetInfoCommand(ippConnection, shouldCancelMethod);
            if (result.WasCanceled) return new CommandResult<IEnumerable<string>>(true, result.Value);

            return new CommandResult<IEnumerable<string>>(false, result.Value);
        }

        /// <summary>
        /// Returns the count of stored result packages on the instrument
        /// </summary>
        /// <param name="ippConnection"></param>
        /// <param name="shouldCancelMethod"></param>
        /// <returns></returns>
        public static CommandResult<int> GetStoredMeasurementResultCount(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            int result = 0;

            var command = Mi3102Utility.Commands.CreateGetStoredMeasurementResultCount();
            var commandResult = StandardTools.SendCommand(ippConnection, command, shouldCancelMethod);
            if (commandResult.WasCanceled)
            {
                // When canceled the count is 0 and the canceled flag is set, so callers must check
                // WasCanceled before using the value.
                return new CommandResult<int>(true, result);
            }

            try
            {
                // Only the first response line is parsed. An empty response (First throws) or
                // non-numeric text (Parse throws) both end up in the catch below.
                result = int.Parse(commandResult.Value.First());
            }
            catch (Exception exc)
            {
                // Any parsing failure is reported as a communication error, with the original
                // exception kept as its inner exception.
                throw new InstrumentChannelCommunicationException(exc);
            }

            return new CommandResult<int>(false, result);

        }

        /// <summary>
        /// Returns the count of stored result names on the instrument
        /// </summary>
        /// <param name="ippConnection"></param>
        /// <param name="shouldCancelMethod"></param>
        /// <returns></returns>
        public static CommandResult<int> GetStoredMeasurementNameCount(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {

            int result = 0;

            var command = Mi3102Utility.Commands.CreateGetStoredMeasurementNameCount();
            var commandResult = StandardTools.SendCommand(ippConnection, command, shouldCancelMethod);
            if (commandResult.WasCanceled)
            {
                // Same cancel behaviour as the result count: 0 together with the canceled flag.
                return new CommandResult<int>(true, result);
            }

            try
            {
                // The first response line must be a plain integer; anything else is turned into a
                // communication exception below.
                result = int.Parse(commandResult.Value.First());
            }
            catch (Exception exc)
            {
                throw new InstrumentChannelCommunicationException(exc);
            }

            return new CommandResult<int>(false, result);

        }

        /// <summary>
        /// Returns a stored measurement on the instrument with a specified number. Implemented inside a IppConnection.Connect block, so no extra connect is needed.
        /// Measurements are indexed starting with 1.
        /// </summary>
        /// <param name="ippConnection">instrument connection.</param>
        /// <param name="number">measurement number (MUST start with 1, numbering starts with 1) to be retrieved</param>
        /// <param name="encoding">The required character encoding, depending on the instrument language used.</param>
        public static CommandResult<IEnumerable<string>> ReadMeasurementResult(IppConnection ippConnection, int number, Encoding encoding, Func<bool> shouldCancelMethod)
        {

            var command = Mi3102Utility.Commands.CreateReadMeasurementResultCommand(number);
            
            // Uses the language encoding so that both the decoded text and the CRC bytes match
            // what the instrument sent.
            var commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                return new CommandResult<IEnumerable<string>>(true, commandResult.Value);
            }

            
            try
            {
                // Every returned line must pass the CRC check. Lines are returned unchanged, so
                // any ";!" suffix remains in the data.
                foreach (var line in commandResult.Value)
                {
                    if (!IsCrcOk(line, encoding))
                    {
                        throw new InstrumentChannelCommunicationException(null);
                    }
                }
            }
            catch (InstrumentChannelCommunicationException)
            {
                // Passes the CRC failure on as it is rather than wrapping it a second time in the
                // handler below.
                throw;
            }
            catch (Exception exc)
            {
                // Other errors, for example from enumerating the response, are wrapped as
                // communication errors.
                throw new InstrumentChannelCommunicationException(exc);
            }


            return new CommandResult<IEnumerable<string>>(false, commandResult.Value);
        }

        /// <summary>
        /// Returns a stored measurement name on the instrument with a specified number.
        /// Implemented inside a IppConnection.Connect block, so no extra connect is needed.
        /// Measurements are indexed starting with 1.
        /// </summary>
        /// <param name="ippConnection">instrument connection.</param>
        /// <param name="number">Measurement number (MUST start with 1, numbering starts with 1) to be retrieved.</param>
        public static CommandResult<string> ReadMeasurementName(IppConnection ippConnection, int number, Encoding encoding , Func<bool> shouldCancelMethod)
        {

            var command = Mi3102Utility.Commands.CreateReadMeasurementNameCommand(number);
            var commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                // A canceled read returns an empty string rather than null.
                return new CommandResult<string>(true, string.Empty);
            }

            string result = null;
            try
            {
                // Only the first line of the response is taken as the name; an empty response
                // throws and is wrapped below.
                result = commandResult.Value.First();
                
                if (!IsCrcOk(result, encoding))
                {
                    throw new InstrumentChannelCommunicationException(null);
                }
            }
            catch (InstrumentChannelCommunicationException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new InstrumentChannelCommunicationException(exc);
            }

            return new CommandResult<string>(false, result);

        }

        /// <summary>
        /// Clears all measurements from the instrument
        /// </summary>
        /// <param name="ippConnection"></param>
        /// <param name="shouldCancelMethod"></param>
        /// <returns></returns>
        public static CommandResult<bool> ClearInternalMemory(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            var command = Mi3102Utility.Commands.CreateClearInternalMemoryCommand();
            var commandResult = StandardTools.SendCommand(ippConnection, command, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                return new CommandResult<bool>(true, false);
            }

            // The response content is not inspected; any send that is not canceled counts as
            // success.
            return new CommandResult<bool>(false, true);
        }


        public static CommandResult<bool> UploadStructure(IppConnection ippConnection, string line, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            // The line is sent exactly as given, so the caller supplies the trailing carriage
            // return.
            var command = Mi3102Utility.Commands.CreateUploadStructureCommand(line);
            var commandResult = StandardTools.SendCommand(ippConnection, command, encoding, shouldCancelMethod);

            if (commandResult.WasCanceled)
            {
                return new CommandResult<bool>(true, false);
            }

            return new CommandResult<bool>(false, true);
        }

        /// <summary>
        /// Returns the encoding mapped to the exact language string, or UTF-8 when it is unlisted;
        /// a null language makes ContainsKey throw.
        /// </summary>
        internal static Encoding GetEncodingByLanguage(string language)
        {
            if (!encodingLazy.Value.ContainsKey(language))
            {
                return Encoding.UTF8;
            }

            return encodingLazy.Value[language];
        }

    }
}
