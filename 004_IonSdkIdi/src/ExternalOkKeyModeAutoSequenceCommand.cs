/*
 * Defines the command with Id 6, whose only allowed parameter is 5, which the parameter table
 * resolves to the on/off state parameter.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class ExternalOkKeyModeAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal const int ID = 6;
        internal override int Id => ID;
        internal override IEnumerable<int> AllowedParameters => CommandParameters;
        internal ExternalOkKeyModeAutoSequenceCommand()
        {
        }
        internal static readonly IEnumerable<int> CommandParameters = new[]
        {
            5
        };
    }
}
