/*
 * Defines the auto-sequence command with id 2, whose AllowedParameters hold 5 and 6;
 * StandardAutoSequenceCommand's factory table builds it when incoming data carries id 2.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class WaitInputModeAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal static readonly IEnumerable<Int32> CommandParameters = new Int32[] { 5, 6 };

        internal const Int32 ID = 2;

        internal override Int32 Id { get; } = ID;
        internal override IEnumerable<Int32> AllowedParameters { get; } = CommandParameters;

        internal WaitInputModeAutoSequenceCommand()
            : base()
        {
        }
    }
}
