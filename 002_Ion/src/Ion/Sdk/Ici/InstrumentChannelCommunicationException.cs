using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when a serious communication error has occurred
    /// on an instrument channel.
    /// <para>This exception indicates an Ion Sdk Ici worker will need to be restarted
    /// to continue communication with the instrument channel.</para>
    /// </summary>
    internal class InstrumentChannelCommunicationException : Exception
    {
        internal InstrumentChannelCommunicationException(Exception innerException)
            : base("Communication to an instrument channel failed.", innerException)
        { }
        internal InstrumentChannelCommunicationException()
            : this((Exception)null)
        { }
        internal InstrumentChannelCommunicationException(string message, Exception innerException = null)
            : base(message, innerException)
        { }
    }
}
