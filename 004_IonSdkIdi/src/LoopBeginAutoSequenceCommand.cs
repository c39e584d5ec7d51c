/*
 * Defines the loop begin command, Id 8, with CommandType "DRLoopBegin.G". Its only allowed
 * parameter is 10, which the parameter table resolves to loop iterations.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    using CollectionExtensions = CollectionExtensions;
    public class LoopBeginAutoSequenceCommand : StandardAutoSequenceCommand
    {
        public const int ID = 8;
        internal override int Id => ID;
        internal override IEnumerable<int> AllowedParameters => CommandParameters;
        internal override string CommandType { get; } = "DRLoopBegin.G";
        internal LoopBeginAutoSequenceCommand()
        {
        }
        internal static readonly IEnumerable<int> CommandParameters = new[]
        {
            10
        };
    }
}
