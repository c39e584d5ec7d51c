/*
 * Defines the auto-sequence command with id 4, whose AllowedParameters hold only 5;
 * StandardAutoSequenceCommand's factory table builds it when incoming data carries id 4.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class LampsHVModeAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal static readonly IEnumerable<Int32> CommandParameters = new Int32[] { 5 };

        internal const Int32 ID = 4;

        internal override Int32 Id { get; } = ID;
        internal override IEnumerable<Int32> AllowedParameters { get; } = CommandParameters;

        internal LampsHVModeAutoSequenceCommand()
            : base()
        {
        }
    }
}
