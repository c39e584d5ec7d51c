using Ion.Sdk.Ipp;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108
{
    internal static class MI3108Utility
    {
        public class Commands
        {
            public static StandardCommand CreateEnableFastModeCommand(bool enable)
            {
                return new StandardCommand(mpm: "MFM", textToAppend: enable ? "1" : "0");
            }

            public static StandardCommand CreateExitCommunicationsCommand()
            {
                return new StandardCommand(mpm: "MEX");
            }

            public static StandardCommand CreateUploadStructureCommand(string line, Encoding encoding)
            {
                // The CRC covers the "MAS;" prefix plus the line, so both must be encoded exactly
                // as they will be sent.
                var crc = new Crc16().CalculateCrc16(encoding.GetBytes($"MAS;" + line));
                // The CRC is written as four uppercase hex digits after ";!", and the command ends
                // with a carriage return.
                var textToAppend = $"{line};!{crc:X4}\r";
                return new StandardCommand(mpm: "MAS", textToAppend: textToAppend, hasSpecialDataAwaiting: true);
            }

            public static StandardCommand CreateGetNumberOfPVModulesCommand()
            {
                return new StandardCommand(mpm: "MNM", hasSpecialDataAwaiting: true);
            }

            public static StandardCommand CreateGetPVModuleCommand(int number)
            {
                // The module number is sent as plain decimal text using the current culture's
                // formatting.
                return new StandardCommand(mpm: "MM1", textToAppend: number.ToString(), hasSpecialDataAwaiting: true);
            }

            public static StandardCommand CreateSendPVModuleCommand(int number)
            {
                return new StandardCommand(mpm: "MAM", textToAppend: number.ToString());
            }

            public static StandardCommand CreateClearPVModulesCommand()
            {
                return new StandardCommand(mpm: "MCP", hasSpecialDataAwaiting: true);
            }
        }

        public static class Defaults
        {
            public const string StoredPvModulesNameText = "pvmodules";
        }
    }
}
