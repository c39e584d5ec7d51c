/*
 * Defines the auto-sequence command with id 1, whose AllowedParameters hold only 4;
 * StandardAutoSequenceCommand's factory table builds it when incoming data carries id 1.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class OutputStateAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal static readonly IEnumerable<Int32> CommandParameters = new Int32[] { 4 };

        internal const Int32 ID = 1;

        internal override Int32 Id { get; } = ID;
        internal override IEnumerable<Int32> AllowedParameters { get; } = CommandParameters;

        internal OutputStateAutoSequenceCommand()
            : base()
        {
        }
    }
}
