/*
 * Read-only event data that says which icon, by id, changed and whether it is now showing.
 */
using System;
using System.Diagnostics;

namespace Ion.Sdk.Ici
{
    public class BlackBoxIconChangedEventArgs : EventArgs
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _iconId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _isShowing;

        public string IconId => _iconId;

        public bool IsShowing => _isShowing;

        /// <summary>
        /// The constructor is internal, so subscribers can receive these but cannot create them.
        /// </summary>
        internal BlackBoxIconChangedEventArgs(string iconId, bool isShowing)
        {
            _iconId = iconId;
            _isShowing = isShowing;
        }
    }
}
