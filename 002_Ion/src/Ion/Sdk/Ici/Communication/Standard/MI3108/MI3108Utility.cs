/*
 * Builds FilteredCommand objects for this instrument's protocol: each has a three-letter command,
 * an optional parameter and an isEnabled flag. Defaults gives the name used for stored PV modules.
 * Only the structure-upload command computes anything, appending a CRC16 checksum and a carriage
 * return to its line.
 */
using Ion.Sdk.Ipp;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108
{
    internal static class MI3108Utility
    {
        public class Commands
        {
            public static FilteredCommand CreateEnableFastModeCommand(bool enable)
            {
                // The flag is sent as text: true gives "1" and false gives "0".
                return new FilteredCommand(command: "MFM", parameter: enable ? "1" : "0", isEnabled: false);
            }

            public static FilteredCommand CreateExitCommunicationsCommand()
            {
                return new FilteredCommand(command: "MEX", isEnabled: false);
            }

            public static FilteredCommand CreateUploadStructureCommand(string line, Encoding encoding)
            {
                // The CRC covers the command and separator too, so line "abc" is checked over the
                // bytes of "MAS;abc". The parameter becomes "abc;!" plus the CRC as four
                // zero-padded uppercase hex digits and "\r".
                var crc = new Crc16().CalculateCrc16(encoding.GetBytes($"MAS;" + line));
                var textToAppend = $"{line};!{crc:X4}\r";
                return new FilteredCommand(command: "MAS", parameter: textToAppend, isEnabled: true);
            }

            public static FilteredCommand CreateGetNumberOfPVModulesCommand()
            {
                return new FilteredCommand(command: "MNM", isEnabled: true);
            }

            public static FilteredCommand CreateGetPVModuleCommand(int number)
            {
                // The module number is sent as its decimal text, for example 3 becomes "3".
                return new FilteredCommand(command: "MM1", parameter: number.ToString(), isEnabled: true);
            }

            public static FilteredCommand CreateSendPVModuleCommand(int number)
            {
                return new FilteredCommand(command: "MAM", parameter: number.ToString(), isEnabled: false);
            }

            public static FilteredCommand CreateClearPVModulesCommand()
            {
                return new FilteredCommand(command: "MCP", isEnabled: true);
            }
        }

        public static class Defaults
        {
            public const string StoredPvModulesNameText = "pvmodules";
        }
    }
}
