namespace Ion.Sdk.Ici.Communication.Standard.MI3310
{
    using Ion.Sdk.Ipp;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Class that encapsulates generic MI3310 tools.
    /// </summary>
    internal static class MI3310Tools
    {
        /// <summary>
        /// Returns the number of stored measurement results in the device's memory.
        /// </summary>
        /// <param name="ippConnection">The <see cref="IppConnection"/> instance.</param>
        /// <param name="shouldCancelMethod">Optional method to check if the command execution should be cancelled.</param>
        /// <returns>The result-number.</returns>
        public static CommandResult<int> GetStoredMeasurementResultCount(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            // Delegates to the shared standard command, so the count follows the common
            // standard-instrument protocol.
            return StandardInstrumentCommands.GetStoredResultCount(ippConnection, shouldCancelMethod);
        }

        /// <summary>
        /// Returns the result-string of a measurement result.
        /// </summary>
        /// <param name="ippConnection">The <see cref="IppConnection"/> instance.</param>
        /// <param name="number">The result-number.</param>
        /// <param name="shouldCancelMethod">Optional method to check if the command execution should be cancelled.</param>
        /// <returns>The result-string.</returns>
        public static CommandResult<IEnumerable<string>> ReadMeasurementResult(IppConnection ippConnection, int number, Func<bool> shouldCancelMethod)
        {
            // The encoding is fixed to UTF-8 here, so callers cannot choose another one. The
            // cancel check is passed through unchanged.
            return StandardInstrumentCommands.ReadMeasurementResults(ippConnection, number, System.Text.Encoding.UTF8, shouldCancelMethod);
        }
    }
}
