/*
 * Answers the online query for a file-based channel without any check: filePath is unused,
 * progress is set to 100 and the result is always true.
 */
using Ion.Sdk.Logging;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    class PadfxIsOnlineWorker : InstrumentChannelWorkerBase<bool>
    {
        string filePath;

        public PadfxIsOnlineWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
        }

        bool IsOnline()
        {
            ReportProgress(100);
            return true;
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IsOnline();
        }
    }
}
