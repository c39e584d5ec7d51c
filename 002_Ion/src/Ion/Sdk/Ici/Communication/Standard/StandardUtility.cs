/*
 * Supplies prebuilt standard-protocol commands, the reply texts that mark the end of
 * communication, and a default project name. The encoding provider is registered once and a flag
 * blocks repeats. The static constructor of Commands triggers that registration. As a result, the
 * code-page encoding that CreateAndSendGetInfoCommand passes to StandardTools.SendCommand can be
 * resolved.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Text;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard
{
    internal static class StandardUtility
    {
        /// <summary>
        /// Stays true until the first registration, so later calls skip Encoding.RegisterProvider.
        /// </summary>
        private static bool pendingRegisterEncodingProvider = true;

        internal static void RegisterEncodingProvider()
        {
            if (pendingRegisterEncodingProvider)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                pendingRegisterEncodingProvider = false;
            }
        }
        
        public static class Commands
        {
            static Commands()
            {
                // A static constructor runs before any Commands member is first used, so the
                // provider is present before a code-page lookup.
                StandardUtility.RegisterEncodingProvider();
            }

            public static FilteredCommand CreateIsPresentCommand()
            {
                return new FilteredCommand("?", null, null, true);
            }

            public static FilteredCommand CreateGetInfoCommand()
            {
                return new FilteredCommand("I", null, null, true);
            }

            public static CommandResult<IEnumerable<string>> CreateAndSendGetInfoCommand(IppConnection ippConnection, Func<bool> ShouldCancel)
            {
                var isGetInfoCommand = CreateGetInfoCommand();
                // Code page 1250 is not built into .NET Core, so it resolves only after the
                // provider registration above.
                var encoding = Encoding.GetEncoding(1250);
                var result = StandardTools.SendCommand(ippConnection, isGetInfoCommand, encoding, ShouldCancel);
                return result;
            }
        }

        public static class Replies
        {
            public static readonly IReadOnlyCollection<string> END_OF_COMMUNICATION_TEXTS = new string[] { ICS.STANDARD.COM.CTYPE3.RESULT.END, ICS.STANDARD.COM.CTYPE3.RESULT.END_OK, ICS.STANDARD.COM.CTYPE3.RESULT.END_ERROR, ICS.STANDARD.COM.CTYPE3.RESULT.END_BREAK, ICS.STANDARD.COM.CTYPE3.RESULT.END_STOP };
            /// <summary>
            /// Matches a whole reply of "END", a space and digits, capturing the digits. For
            /// example, "END 3" captures "3".
            /// </summary>
            public const string END_OF_COMMUNICATION_REGEX = @"^END (\d+)$";
        }

        public static class Defaults
        {
            public const string PROJECT_NAME = "PROJECT";
        }
    }
}
