/*
 * Checks whether the instrument answers by sending the Standard is-present command over the stored
 * IPP connection inside IppTools.UseIppCommunication. DoWork runs this synchronously, as it
 * contains no await. The callback yields true once the command returns without an exception, and
 * false when anything along the way throws.
 */
using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard
{
    /// <summary>
    /// A worker reporting whether the instrument answers
    /// </summary>
    internal class StandardIsOnlineWorker : InstrumentChannelWorkerBase<bool>
    {
        private IppConnection ippConnection;

        #region Private functions

        private bool IsOnline()
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) =>
            {
                try
                {
                    FilteredCommand cmd = StandardUtility.Commands.CreateIsPresentCommand();
                    // ShouldCancel is passed so the send can stop early. Only WasCanceled is read
                    // from the result; the returned strings are never inspected.
                    CommandResult<IEnumerable<string>> commandResult = StandardTools.SendCommand(ippConnection, cmd, ShouldCancel);
                    if (commandResult.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    // Progress is reported as complete only after a send that did not throw.
                    ReportProgress(100);

                    return true;
                }
                catch
                {
                    // Any exception is caught here and reported as offline rather than propagated,
                    // including one raised by the cancellation handling above.
                    return false;
                }
            });
        }
        #endregion Private functions

        #region Protected functions

        #region InstrumentChannelWorkerBase<bool>

        /// <summary>
        /// Function containing the code to do the actual work
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IsOnline();
        }

        #endregion InstrumentChannelWorkerBase<bool>

        #endregion Protected functions

        #region Constructors

        public StandardIsOnlineWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel)
             : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }

        #endregion Constructors
    }
}
