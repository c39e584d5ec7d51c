/*
 * Answers the licence query with a constant: DoWork reports progress 100 and then returns true on
 * every call, whatever file path was passed to the constructor.
 */
namespace Ion.Sdk.Ici.Communication.Atmpx
{
    internal class AtmpxIsLicensedWorker : InstrumentChannelWorkerBase<bool>
    {
        string filePath;
        private bool IsLicensed()
        {
            ReportProgress(100);
            return true;
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IsLicensed();
        }

        public AtmpxIsLicensedWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
        }
    }
}
