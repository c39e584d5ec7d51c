/*
 * Defines the command with Id 14, allowing parameters 14 and 17, which the parameter table
 * resolves to communication settings and flow settings.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class FlowProtocolModeTestAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal const int ID = 14;
        internal override int Id => ID;
        internal override IEnumerable<int> AllowedParameters => CommandParameters;
        internal FlowProtocolModeTestAutoSequenceCommand()
        {
        }
        internal static readonly IEnumerable<int> CommandParameters = new[]
        {
            14, 17
        };
    }
}
