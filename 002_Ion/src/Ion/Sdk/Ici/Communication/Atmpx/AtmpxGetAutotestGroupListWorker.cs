/*
 * Builds the auto-sequence group list for one file path. The list is empty when the file does not
 * exist, and otherwise holds one group built from the path with its extension removed. DoWork
 * calls GetAutotestGroupList directly and does no awaiting. Any exception raised on the way is
 * rethrown wrapped in InstrumentChannelCommunicationException.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using System.IO;
using System.Collections.Generic;
using System;

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    internal class AtmpxGetAutotestGroupListWorker : InstrumentChannelWorkerBase<IEnumerable<IciAutoSequenceGroupInfo>>
    {
        string filePath;
        private IEnumerable<IciAutoSequenceGroupInfo> GetAutotestGroupList()
        {
            try
            {
                List<IciAutoSequenceGroupInfo> list = new List<IciAutoSequenceGroupInfo>();
                if (File.Exists(filePath))
                {
                    string passPhrase = Path.GetExtension(filePath);
                    // Only the extension is cut and the directory is kept, so "dir\seq.abc"
                    // becomes "dir\seq"; a path with no extension is used unchanged.
                    string fileName = string.IsNullOrEmpty(passPhrase) ? filePath : filePath.Substring(0, filePath.Length - passPhrase.Length);
                    list.Add(IciAutoSequenceGroupInfo.CreateFrom(fileName));
                }

                // Progress reaches 100 even when the file is missing, so an empty list still
                // completes normally.
                ReportProgress(100);

                return list;
            }
            catch (Exception ex)
            {
                throw new InstrumentChannelCommunicationException(ex);
            }
        }

        protected override async System.Threading.Tasks.Task<IEnumerable<IciAutoSequenceGroupInfo>> DoWork()
        {
            return GetAutotestGroupList();
        }

        public AtmpxGetAutotestGroupListWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
        }
    }
}
