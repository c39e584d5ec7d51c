/*
 * Answers the license query for a file-based channel without checking anything: filePath is
 * unused, progress jumps to 100 and the result is always true.
 */
using Ion.Sdk.Logging;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    class PadfxIsLicensedWorker : InstrumentChannelWorkerBase<bool>
    {
        string filePath;

        public PadfxIsLicensedWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
        }

        bool IsLicensed()
        {
            ReportProgress(100);
            return true;
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IsLicensed();
        }
    }
}
