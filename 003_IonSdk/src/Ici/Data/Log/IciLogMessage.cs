using System;
using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici.Data.Log
{
    /// <summary>
    /// Plain holder for one log message with a type and a text.
    /// </summary>
    internal class IciLogMessage : ILogMessage
    { 
        //
        // Summary:
        //     Message type.
        public string Type { get; set; }
        //
        // Summary:
        //     The message text.
        public string Text { get; set; }
    }
}
