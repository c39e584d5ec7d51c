using System;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    /// <summary>
    /// Defines an IPP request command result.
    /// </summary>
    /// <typeparam name="T">Type of the result in the command result.</typeparam>
    internal class IppCommandResult<T> : CommandResult<T>
    {
        #region Private Fields
        // If the IPP command returned an error
        private bool wasError;
        // Value of the IPP command error
        private int errorNumber;

        #endregion // Private Fields

        #region Properties
        /// <summary>
        /// Gets a value indicating if the result of executing IPP command runs into an error.
        /// </summary>
        public bool WasError
        {
            // Callers check this flag rather than ErrorNumber to detect failure, as both workers
            // below do.
            get { return this.wasError; }
        }

        /// <summary>
        /// Gets the value of the error in IPP command result.
        /// </summary>
        public int ErrorNumber
        {
            get { return this.errorNumber; }
        }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the IppCommandResult class.
        /// </summary>
        /// <param name="wasCanceled">Indicates if user/system was de-initiated from processing IPP command.</param>
        /// <param name="wasError">Indicates if the result of the command execution ends up in error.</param>
        /// <param name="errorNumber">Error code associated wiht processing the IPP command.</param>
        /// <param name="value">Result of executing IPP command.</param>
        public IppCommandResult(bool wasCanceled, bool wasError, int errorNumber, T value)
            : base(wasCanceled, value)
        {
            // Error state is kept apart from the cancel flag held by the base class, so a result
            // can be cancelled, failed, both or neither.
            this.wasError = wasError;
            // Meaningful only when wasError is true; the type enforces no link between the two
            // values.
            this.errorNumber = errorNumber;
        }

        #endregion // Constructor
    }
}
