/*
 * Defines the auto-sequence command with id 3, whose AllowedParameters hold only 5;
 * StandardAutoSequenceCommand's factory table builds it when incoming data carries id 3.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class LampsPassFailModeAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal static readonly IEnumerable<Int32> CommandParameters = new Int32[] { 5 };

        internal const Int32 ID = 3;

        internal override Int32 Id { get; } = ID;
        internal override IEnumerable<Int32> AllowedParameters { get; } = CommandParameters;

        internal LampsPassFailModeAutoSequenceCommand()
            : base()
        {
        }
    }
}
