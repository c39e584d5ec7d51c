/*
 * Builds the project list for a single file path. The list holds one entry when the file exists
 * and is empty when it does not. The entry's name is the path with its extension removed. The work
 * runs synchronously inside DoWork, and any exception is rethrown as an
 * InstrumentChannelCommunicationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Data.Projects;

internal class ProjectListWorker : InstrumentChannelWorkerBase<IEnumerable<IciProjectInfo>>
{
    private string filePath;

    public ProjectListWorker(string filePath, InstrumentChannel instrumentChannel) : base(instrumentChannel)
    {
        this.filePath = filePath;
    }

    protected override Task<IEnumerable<IciProjectInfo>> DoWork()
    {
        var projectInfoList = GetProjectInfoList();
        return Task.FromResult<IEnumerable<IciProjectInfo>>(projectInfoList);
    }

    private List<IciProjectInfo> GetProjectInfoList()
    {
        try
        {
            var projectInfoList = new List<IciProjectInfo>();

            // A missing file is not an error here; the result is simply an empty list.
            if (File.Exists(filePath))
            {
                var extension = Path.GetExtension(filePath);
                // The name keeps the directory part, for example "projects/demo.padfx" becomes
                // "projects/demo". When the path has no extension, the extension is an empty
                // string, Replace throws ArgumentException, and the catch below wraps it.
                var projectName = filePath.Replace(extension, "");
                projectInfoList.Add(IciProjectInfo.CreateFrom(projectName));
            }

            // Full progress is reported whether or not a project was found.
            ReportProgress(100);

            return projectInfoList;
        }
        catch (Exception exc)
        {
            throw new InstrumentChannelCommunicationException(exc);
        }
    }
}
