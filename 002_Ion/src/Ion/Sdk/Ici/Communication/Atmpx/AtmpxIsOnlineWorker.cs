/*
 * Answers the online query with a constant: DoWork reports progress 100 and then returns true on
 * every call, whatever file path was passed to the constructor.
 */
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    internal class AtmpxIsOnlineWorker : InstrumentChannelWorkerBase<bool>
    {
        string filePath;
        private bool IsOnline()
        {
            ReportProgress(100);
            return true;
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IsOnline();
        }

        public AtmpxIsOnlineWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
        }
    }
}
