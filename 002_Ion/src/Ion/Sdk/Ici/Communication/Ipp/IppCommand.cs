using System;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    /// <summary>
    /// Defines an IPP request command
    /// </summary>
    internal class IppCommand : Command
    {
        #region Private Fields

        // IPP expected result type
        private IppCommandResultType resultType;

        // IPP expected error type
        private IppCommandErrorType errorType;

        // Function to custom parse IPP response data
        private Func<string, bool> customHandler;

        #endregion // Private Fields

        #region Properties

        /// <summary>
        /// Gets the IPP expected result type.
        /// </summary>
        public IppCommandResultType ResultType
        {
            // Fixed at construction; there is no setter, so a command's expected result type
            // cannot change after it is built.
            get { return this.resultType; }
        }

        /// <summary>
        /// Gets the IPP expected error type.
        /// </summary>
        public IppCommandErrorType ErrorType
        {
            get { return this.errorType; }
        }

        /// <summary>
        /// Gets the custom data handler.
        /// </summary>
        public Func<string, bool> CustomHandler
        {
            get { return this.customHandler; }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Initialize a new instance of IppCommand.
        /// </summary>
        /// <param name="name">Name of IPP command.</param>
        /// <param name="parameters">Parameters of IPP command.</param>
        /// <param name="resultType">Result Type to expect backfrom IPP command.</param>
        /// <param name="errorType">Error Type to expect from IPP command.</param>
        /// <param name="customHandler">Custom handler to parse IPP data.</param>
        public IppCommand(string name, string parameters, IppCommandResultType resultType, IppCommandErrorType errorType, Func<string, bool> customHandler = null)
            : base(name, parameters)
        {
            // Name and parameters go to the base Command, so this type only carries how the reply
            // is to be read: the expected result and error types.
            this.resultType = resultType;
            this.errorType = errorType;
            // Optional; stays null when no custom parser is given, so anything invoking
            // CustomHandler must check for null first.
            this.customHandler = customHandler;
        }

        #endregion // Constructor
    }
}
