/*
 * Holds an Ici command whose id has no factory, so it survives a read and write unchanged.
 * ToIciObject hands back the very object it holds after copying this command's Index into it, and
 * FromIci swaps in another object, accepting null but throwing for any other type.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
    public sealed class UnknownAutoSequenceCommand : StandardAutoSequenceCommand
    {
        private IciAutoSequenceCommand iciAutoSequenceCommand;

        internal override Int32 Id { get; }
        internal override IEnumerable<Int32> AllowedParameters { get; } = Array.Empty<Int32>();

        internal UnknownAutoSequenceCommand(IciStandardAutoSequenceCommand a)
        {
            this.iciAutoSequenceCommand = a ?? throw new ArgumentNullException("iciAutoSequenceCommand");
            Id = a.Id;
        }

        protected internal override object ToIciObject()
        {
            iciAutoSequenceCommand.Index = Index;
            return iciAutoSequenceCommand;
        }

        protected internal override object FromIci(object iciAutoSequenceCommand, params object[] context)
        {
            if (iciAutoSequenceCommand != null && !(iciAutoSequenceCommand is IciAutoSequenceCommand))
                throw new InvalidOperationException("Object is not of the expected type");
            // Id keeps the value taken in the constructor; swapping the held object here does not
            // change it.
            this.iciAutoSequenceCommand = iciAutoSequenceCommand as IciAutoSequenceCommand;
            return this;
        }
    }
}
