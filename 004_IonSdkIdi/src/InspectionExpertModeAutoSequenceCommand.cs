/*
 * Defines the command with Id 15, whose only allowed parameter is 5, which the parameter table
 * resolves to the on/off state parameter.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class InspectionExpertModeAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal const int ID = 15;
        internal override int Id => ID;
        internal override IEnumerable<int> AllowedParameters => CommandParameters;
        internal InspectionExpertModeAutoSequenceCommand()
        { }
        internal static readonly IEnumerable<int> CommandParameters = new[]
        {
            5
        };
    }
}
