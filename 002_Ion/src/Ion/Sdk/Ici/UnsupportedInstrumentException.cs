using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when an operation fails because
    /// an instrument type is not supported.
    /// </summary>
    internal class UnsupportedInstrumentException : Exception
    {
        public string ProfileCode { get; }

        internal UnsupportedInstrumentException(string profileCode)
            : base("Instrument ProfileCode is not supported.")
        {
            ProfileCode = profileCode;
        }
    }
}
