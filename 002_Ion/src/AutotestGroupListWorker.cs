/*
 * Lists the autotest groups in a single file. The result holds one group named after the file's
 * path, or nothing if the file is missing. The whole result is built synchronously and wrapped in
 * an already-completed task.
 */
using System;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Data.AutoSequences;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;

internal class AutotestGroupListWorker : InstrumentChannelWorkerBase<IEnumerable<IciAutoSequenceGroupInfo>>
{
    private string filePath;

    private IEnumerable<IciAutoSequenceGroupInfo> GetAtmpxAutotestGroupList()
    {
        try
        {
            List<IciAutoSequenceGroupInfo> asList = new List<IciAutoSequenceGroupInfo>();
            string extension;
            // A missing file gives an empty list, not an error.
            if (File.Exists(filePath))
            {
                extension = Path.GetExtension(filePath);
                // The group name is the full path with the extension text removed, so the
                // directory stays in the name: "C:\data\suite.zip" gives "C:\data\suite". A path
                // with no extension is used unchanged.
                string groupName = string.IsNullOrEmpty(extension) ? filePath : filePath.Replace(extension, "");
                asList.Add(IciAutoSequenceGroupInfo.CreateFrom(groupName));
            }
            this.ReportProgress(100);
            return asList;
        }
        catch(Exception _ex) { throw new InstrumentChannelCommunicationException(_ex); }
    }

    protected override Task<IEnumerable<IciAutoSequenceGroupInfo>> DoWork()
    {
        IEnumerable<IciAutoSequenceGroupInfo> _result = this.GetAtmpxAutotestGroupList();
        return Task.FromResult(_result);
    }

    public AutotestGroupListWorker(string filePath, InstrumentChannel instrumentChannel)
        : base(instrumentChannel)
    {
        this.filePath = filePath;
    }
}
