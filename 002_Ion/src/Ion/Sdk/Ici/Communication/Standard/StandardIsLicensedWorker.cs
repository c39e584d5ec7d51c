/*
 * Reports whether the instrument is licensed by running a callback through
 * IppTools.UseIppCommunication on the stored connection. The callback sends no command and simply
 * returns true, so the reported value is whatever UseIppCommunication yields for that callback.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard
{
    /// <summary>
    /// A worker reporting whether the instrument is licensed
    /// </summary>
    internal class StandardIsLicensedWorker : InstrumentChannelWorkerBase<bool>
    {
        private IppConnection ippConnection;

        #region Private functions

        private bool IsLicensed()
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) =>
            {
                return true;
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
            // DoWork contains no await, so IsLicensed runs synchronously and the returned task is
            // already complete.
            return IsLicensed();
        }

        #endregion InstrumentChannelWorkerBase<bool>

        #endregion Protected functions

        #region Constructors

        public StandardIsLicensedWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel)
             : base(instrumentChannel)
        {
            // The connection is only stored here; it is first used when DoWork runs.
            this.ippConnection = ippConnection;
        }

        #endregion Constructors
    }
}
