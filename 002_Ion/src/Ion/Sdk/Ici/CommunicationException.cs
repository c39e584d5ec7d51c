using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Base class for communication related exceptions.</summary>
    /// <remarks>
    /// The constructor can be used if another exceptions should be wrapped, using InnerException, like:
    /// <example>
    /// try
    /// {
    /// } 
    /// catch (App.AppException ex)
    /// {
    ///     throw new CommunicationException(ex.Message, ex);
    /// }
    /// </example>
    ///
    /// Using this type as declared exception and/or catch parameter is also possible, if the user will decide
    /// what things did happen on exceptional case.
    /// <example>
    /// try
    /// {
    /// } 
    /// catch (CommunicationException ex)
    /// {
    ///     Console.WriteLine("Error: " + ex.Message);
    ///
    ///     if (ex.InnerException != null)
    ///         Console.WriteLine("  Inner exception" + ex.InnerException.Message);
    /// }
    /// </example>
    /// </remarks>
    public class CommunicationException : System.Exception
    {
        /// <summary>
        /// Instantiate the exception.
        /// </summary>
        /// <param name="message">The message shown when such exception is thrown.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public CommunicationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Exception class for general error openning a communication channel.
    /// </summary>
    public class CommunicationChannelCreationException : CommunicationException
    {
        /// <summary>
        /// Exception constructor for an known connection string (protocol + address + service) and a numeric port,
        /// returning its numeric value to the user.
        /// </summary>
        /// <param name="connectionString">Connection string (protocol + address + service).</param>
        /// <param name="portNumber">Numeric port.</param>
        /// <param name="innerException">Exception thrown by the lower layers in call stack.</param>
        internal CommunicationChannelCreationException(string connectionString, int portNumber, Exception innerException) : base("There was a communication error openning/creating communication channel to equipment\n" +
                                                                                                                                   "Connection string/address: " + connectionString + "\n" +
                                                                                                                                   "Port: " + portNumber + ResourceTextDecoder.DecodeText("", 63656), innerException)
        {
        }

        /// <summary>
        /// Exception constructor for an known connection string (protocol + address + service).
        /// </summary>
        /// <param name="connectionString">Connection string (protocol + address + service).</param>
        /// <param name="innerException">Exception thrown by the lower layers in call stack.</param>
        internal CommunicationChannelCreationException(string connectionString, Exception innerException) : base("There was a communication error openning/creating communication channel to equipment\n" +
                                                                                                                     "Connection string/address: " + connectionString + "\n", innerException)
        {
        }

        /// <summary>
        /// Exception constructor for a known connection string (protocol + address + service) and
        /// a communication channel name.
        /// </summary>
        /// <param name="connectionString">Connection string (protocol + address + service).</param>
        /// <param name="channelName">Communication channel name.</param>
        /// <param name="innerException">Exception thrown by the lower layers in call stack.</param>
        internal CommunicationChannelCreationException(string connectionString, string channelName, Exception innerException) : base("There was a communication error openning/creating communication channel to equipment\n" +
                                                                                                                          "Connection string/address: " + connectionString + "\n" +
                                                                                                                          "Channel name: " + channelName + ResourceTextDecoder.DecodeText("", 57541), innerException)
        {
        }
    }
}
