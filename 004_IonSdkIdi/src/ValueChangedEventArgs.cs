/*
 * Holds the new and old Value of a change as read-only properties, set once by the constructor.
 */
using System;

namespace Ion.Sdk.Idi
{
    class ValueChangedEventArgs : EventArgs
    {
        public Value NewValue { get; }

        public Value OldValue { get; }

        public ValueChangedEventArgs(Value newValue, Value oldValue)
        {
            NewValue = newValue;
            OldValue = oldValue;
        }
    }
}
