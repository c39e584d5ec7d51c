/*
 * Defines the loop end command, Id 9, with CommandType "DRLoopEnd.G" and an empty allowed list, so
 * its collection rejects every known parameter and accepts only unknown ones.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    using CollectionExtensions = CollectionExtensions;
    public class LoopEndAutoSequenceCommand : StandardAutoSequenceCommand
    {
        public const int ID = 9;
        internal override int Id => ID;
        internal override string CommandType { get; } = "DRLoopEnd.G";
        internal override IEnumerable<int> AllowedParameters { get; } = Array.Empty<int>();
        internal LoopEndAutoSequenceCommand()
        {
        }
    }
}
