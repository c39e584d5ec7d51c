/*
 * Builds the FilteredCommand objects that Mi3309Tools sends for auto-test storage. It also holds
 * the string constants for this instrument family, grouped under Defaults and Information.
 */
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using System;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309
{
    internal class Mi3309Utility
    {
        public static class Commands
        {
            public static FilteredCommand CreateAutoTestClearAllCommand()
                => new FilteredCommand(command: "",
                                  isEnabled: true);

            /// <summary>
            /// The position is converted with ToString and sent as the command parameter; the
            /// download worker requests positions 1 to 50 through GetAutoTest.
            /// </summary>
            public static FilteredCommand CreateReadAutoTestCommand
                (Int32 position)
                => new FilteredCommand(command: "",
                                  parameter: position.ToString(),
                                  filter: lines =>
                                                      {
                                                          // Joins every reply line with no separator, then
                                                          // returns true only when the combined text ends with
                                                          // neither CommandList.RDAUT nor CommandList.DG. For
                                                          // example, a reply whose last line ends in
                                                          // CommandList.DG gives false. Because the lines are
                                                          // joined first, a marker split across two lines
                                                          // still matches.
                                                          var all = String.Join("", lines);
                                                          var endsWithEnd = all.EndsWith(CommandList.RDAUT);
                                                          var endsWithPrevious = all.EndsWith(CommandList.DG);
                                                          var ok = !endsWithEnd && !endsWithPrevious;
                                                          return ok;
                                                      },
                                  isEnabled: true);
        }

        public static class Defaults
        {
            public const string StoredMeasurementResultsNameText = "results";
            public const string StoredInstrumentData = "instrumentData";
            public const string StoredMeasurementNamesNameText = "names";
        }
        public static class Information
        {
            public const string MiNumberText = "3309";
        }
    }
}
