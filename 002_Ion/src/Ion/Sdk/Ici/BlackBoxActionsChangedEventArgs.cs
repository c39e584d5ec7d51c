/*
 * Event data that carries the names of the actions available after a change, kept in a private
 * list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ici
{
    public class BlackBoxActionsChangedEventArgs : EventArgs
    {
        public List<string> AvailableActions => _list;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<string> _list = new List<string>();

        public BlackBoxActionsChangedEventArgs(List<string> availableActions)
        {
            // The entries are copied, so later edits to the caller's list don't show here, though
            // AvailableActions hands out this same list.
            _list.AddRange(availableActions);
        }
    }
}
