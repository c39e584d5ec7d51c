/*
 * Groups two commands that share names with the top-level ones but have their own Ids, 16 and 17,
 * and public constructors. The result screen variant allows only parameter 21, print type. The
 * appliance info variant allows 15, 16 and 18, like the top-level one, plus 19, appliance name,
 * and 20, retest period.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public static class SafetyOfElectricalEquipmentCommands
    {
        public class ResultScreenAutoSequenceCommand : StandardAutoSequenceCommand
        {
            internal const int ID = 16;
            internal override int Id => ID;
            internal override IEnumerable<int> AllowedParameters => CommandParameters;
            public ResultScreenAutoSequenceCommand()
            {
            }
            internal static readonly IEnumerable<int> CommandParameters = new[]
            {
               21
            };
        }
        public class ApplianceInfoAutoSequenceCommand : StandardAutoSequenceCommand
        {
            internal const int ID = 17;
            internal override int Id => ID;
            internal override IEnumerable<int> AllowedParameters => CommandParameters;
            public ApplianceInfoAutoSequenceCommand()
            {
            }
            internal static readonly IEnumerable<int> CommandParameters = new[]
            {
                15, 16, 18, 19, 20
            };
        }
    }
}
