/*
 * Read-only event data for a change in measuring status: the status id, whether the status is
 * switched on, and a value text.
 */
using System;
using System.Diagnostics;

namespace Ion.Sdk.Ici
{
    public class BlackBoxMeasuringStatusChangedEventArgs : EventArgs
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _statusId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _state;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _value;

        public string StatusId => _statusId;

        /// <summary>
        /// Exposes the constructor's state flag under an on/off name.
        /// </summary>
        public bool IsSwitchedOn => _state;

        public string Value => _value;

        internal BlackBoxMeasuringStatusChangedEventArgs(string statusId, bool state, string value)
        {
            _statusId = statusId;
            _state = state;
            // A null value becomes an empty string, so Value is never null, while statusId is
            // stored as given.
            _value = value ?? string.Empty;
        }
    }
}
