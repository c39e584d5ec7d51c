/*
 * Builds the FilteredCommand objects for the MI3102, each pairing a command code with an optional
 * argument and an optional response check. Only the read-result and read-name commands supply a
 * check; the others pass null.
 */
using System;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102
{
#pragma warning disable 1591
    internal static partial class Mi3102Utility
    {
        public class Commands
        {
            public static FilteredCommand CreateGetInstrumentInfoCommand()
            {
                return new FilteredCommand("SE", null, null, true);
            }

            public static FilteredCommand CreateGetStoredMeasurementResultCount()
            {
                return new FilteredCommand("MD", null, null, true);
            }

            public static FilteredCommand CreateGetStoredMeasurementNameCount()
            {
                return new FilteredCommand("MC", null, null, true);
            }

            public static FilteredCommand CreateReadMeasurementResultCommand(int number)
            {
                return new FilteredCommand("ME", number.ToString(), response =>
                {
                    // The lines are joined with carriage returns so the prefix and substring tests
                    // cover the whole answer, and the TL-CHECK branch can split them back on the
                    // same separator.
                    string answer = string.Join("\r", response);
                    if ((!answer.StartsWith("TL-CHECK1") && !answer.StartsWith("BT-CHECK1"))
                        || !response.Last().StartsWith(FilteredCommand.OkString) || !answer.Contains("#MI3102"))
                    {
                        return false;
                    }

                    // Only answers containing TL-CHECK get a completeness check: the number of
                    // lines starting with #MI3102 must equal the number in the second semicolon
                    // field of the backtick line. For example, a second field of 3_... needs
                    // exactly three #MI3102 lines. BT-CHECK1 answers pass once the first test
                    // holds.
                    if (answer.Contains("TL-CHECK"))
                    {
                        string[] lines = answer.Split('\r');
                        int counter = 0;
                        int bytecount = 0;
                        foreach (var line in lines)
                        {
                            if (line.StartsWith("#MI3102"))
                                counter++;
                            // If several lines start with a backtick, the last one sets bytecount;
                            // a field that is not a number makes Convert.ToInt32 throw rather than
                            // return false.
                            if (line.StartsWith("`"))
                            {
                                var parameters = line.Split(';');
                                bytecount = Convert.ToInt32(parameters[1].Split('_')[0]); // the line's own CRC may follow after '_'
                            }
                        }

                        if (counter != bytecount)
                            return false;
                    }

                    return true;
                }, true);
            }

            public static FilteredCommand CreateReadMeasurementNameCommand(int number)
            {
                // A name answer is accepted only when it has exactly one line.
                return new FilteredCommand("MG", number.ToString(), response => response.Count() == 1, true);
            }

            public static FilteredCommand CreateClearInternalMemoryCommand()
            {
                return new FilteredCommand("MJ", null, null, true);
            }

            public static FilteredCommand CreateUploadStructureCommand(string line)
            {
                return new FilteredCommand("UZ", line, null, true);
            }
        }
#pragma warning restore 1591
    }
}
