/*
 * Builds a project list for a file-based channel from one file path: a single IciProjectInfo when
 * the file exists, an empty list otherwise. Every exception, including any from
 * IciProjectInfo.CreateFrom, is rethrown wrapped in InstrumentChannelCommunicationException.
 */
using System;
using System.Collections.Generic;

using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Logging;
using System.IO;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    class PadfxGetProjectListWorker : InstrumentChannelWorkerBase<IEnumerable<IciProjectInfo>>
    {
        string filePath;

        public PadfxGetProjectListWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.filePath = filePath;
        }        

        IEnumerable<IciProjectInfo> GetProjectList()
        {
            try
            {
                List<IciProjectInfo> result = new List<IciProjectInfo>();

                if(File.Exists(filePath))
                {
                    string ext = Path.GetExtension(filePath);
                    // Removes the extension text, so proj\demo.padfx becomes proj\demo; a path
                    // with no extension passes an empty string to Replace, which throws
                    // ArgumentException.
                    string path = filePath.Replace(ext, "");
                    result.Add(Ion.Sdk.Ici.Data.Projects.IciProjectInfo.CreateFrom(path));
                }
                ReportProgress(100);
                return result;
            }
            catch (Exception exception)
            {
                throw new InstrumentChannelCommunicationException(exception);
            }
        }

        protected override async System.Threading.Tasks.Task<IEnumerable<IciProjectInfo>> DoWork()
        {
            return GetProjectList();
        }
    }
}
