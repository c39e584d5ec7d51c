/*
 * Supplies the MI3295 protocol calls: the counting and reading helpers pass straight through to
 * the MI3102 helpers with the same arguments, so both instruments share one command set for stored
 * results and names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ion.Sdk.Ipp;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3102;

namespace Ion.Sdk.Ici.Communication.Standard.MI3295
{
    using static MI3102.Mi3102Tools; // support static import of class to use method as if they were local
    using static StandardTools;

    /// <summary>
    /// Defines protocol level helper methods for MI3295 communication
    /// </summary>
    internal static class Mi3295Tools
    {
       
        #region Query Device


        public static CommandResult<int> GetStoredMeasurementResultCount(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            return MI3102.Mi3102Tools.GetStoredMeasurementResultCount(ippConnection, shouldCancelMethod);
        }

        public static CommandResult<IEnumerable<string>> ReadMeasurementResult(IppConnection ippConnection, int number, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            return MI3102.Mi3102Tools.ReadMeasurementResult(ippConnection, number, encoding, shouldCancelMethod);
        }

        public static CommandResult<int> GetStoredMeasurementNameCount(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            return MI3102.Mi3102Tools.GetStoredMeasurementNameCount(ippConnection, shouldCancelMethod);
        }

        /// <summary>
        /// number is the 1-based index that the download workers pass, counting up to the value
        /// from GetStoredMeasurementNameCount.
        /// </summary>
        public static CommandResult<string> ReadMeasurementName(IppConnection ippConnection, int number, Encoding encoding, Func<bool> shouldCancelMethod)
        {
            return MI3102.Mi3102Tools.ReadMeasurementName(ippConnection, number, encoding, shouldCancelMethod);
        }
        #endregion Query Device

        #region Get Instrument Info

        /// <summary>
        /// Builds the MI3102 instrument-info command and sends it through SendCommand from the
        /// statically imported helpers, then rewraps the reply lines with the cancel flag, so
        /// callers get the lines as IEnumerable&lt;string&gt; even when the send was canceled.
        /// </summary>
        public static CommandResult<IEnumerable<string>> GetInstrumentInfo(IppConnection ippConnection, Func<bool> shouldCancelMethod)
        {
            var command = MI3102.Mi3102Utility.Commands.CreateGetInstrumentInfoCommand();
            var result = SendCommand(ippConnection, command, shouldCancelMethod);
            // Both branches carry result.Value unchanged; only the WasCanceled flag differs.
            if (result.WasCanceled)
                return new CommandResult<IEnumerable<string>>(true, result.Value);
            return new CommandResult<IEnumerable<string>>(false, result.Value);

        }
        #endregion Get Instrument Info
    }
}
