/*
 * Defines the auto-sequence command with id 0, whose AllowedParameters hold 0, 1, 2, 3 and 11;
 * StandardAutoSequenceCommand's factory table builds it for id 0.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class PauseAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal static readonly IEnumerable<Int32> CommandParameters = new Int32[] { 0, 1, 2, 3, 11 };

        internal const Int32 ID = 0;

        internal override Int32 Id { get; } = ID;

        internal override IEnumerable<Int32> AllowedParameters { get; } = CommandParameters;

        internal PauseAutoSequenceCommand()
            : base()
        {
        }
    }
}
