/*
 * Defines the command with Id 13 and limits its parameters to Ids 15, 16 and 18, which the
 * parameter table resolves to appliance info settings, appliance type iterations and appliance id.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class ApplianceInfoAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal const int ID = 13;
        internal override int Id => ID;
        internal override IEnumerable<int> AllowedParameters => CommandParameters;
        internal ApplianceInfoAutoSequenceCommand()
        {
        }
        internal static readonly IEnumerable<int> CommandParameters = new[]
        {
            15, 16, 18
        };
    }
}
