/*
 * Defines the auto-sequence command with id 7, whose AllowedParameters hold 7, 8 and 9;
 * StandardAutoSequenceCommand's factory table builds it when incoming data carries id 7.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public class OperationAfterEndOfTestAutoSequenceCommand : StandardAutoSequenceCommand
    {
        internal static readonly IEnumerable<Int32> CommandParameters = new Int32[] { 7, 8, 9 };

        internal const Int32 ID = 7;

        internal override Int32 Id { get; } = ID;
        internal override IEnumerable<Int32> AllowedParameters { get; } = CommandParameters;

        internal OperationAfterEndOfTestAutoSequenceCommand()
            : base()
        { }
    }
}
