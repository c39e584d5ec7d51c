/*
 * Defines the result screen command with Id 12, whose only allowed parameter is 12, which the
 * parameter table resolves to local save.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class ResultScreenAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal const int ID = 12;
        internal override int Id => ID;
        internal override IEnumerable<int> AllowedParameters => CommandParameters;
        internal ResultScreenAutoSequenceCommand()
        {
        }
        internal static readonly IEnumerable<int> CommandParameters = new[]
        {
            12
        };
    }
}
