/*
 * Downloads every stored measurement result from the instrument over an IPP connection and
 * packages them as one project. DoWork starts DownloadProject, which hands the connection and a
 * delegate to IppTools.UseIppCommunication. The delegate first asks for the stored result count,
 * then reads results one at a time by index and appends each read's strings to a single list. That
 * list is joined with a decoded separator, UTF-8 encoded and stored as one buffer resource of a
 * new project. Progress is reported after each read and again at 100 at the end.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3310 {
    internal class MI3310DownloadProjectWorker : InstrumentChannelWorkerBase<Ion.Sdk.Ici.Data.Projects.IciProject> {
        private Ion.Sdk.Ipp.IppConnection ippConnection;
        private Ion.Sdk.Ici.Data.Projects.IciProjectInfo projectInfo;
        private System.Threading.Tasks.Task<Ion.Sdk.Ici.Data.Projects.IciProject> DownloadProject() {
            // The lambda's ippConnection parameter shadows the field, so commands inside it use
            // the connection that UseIppCommunication passes in; the body runs synchronously and
            // wraps its result with Task.FromResult.
            System.Threading.Tasks.Task<Ion.Sdk.Ici.Data.Projects.IciProject> task = Ion.Sdk.Ici.Communication.Ipp.IppTools.UseIppCommunication<Ion.Sdk.Ici.Data.Projects.IciProject>(this.ippConnection, new System.Func<Ion.Sdk.Ipp.IppConnection, System.Threading.Tasks.Task<Ion.Sdk.Ici.Data.Projects.IciProject>>((Ion.Sdk.Ipp.IppConnection ippConnection) => {
                CommandResult<int> countResult = MI3310Tools.GetStoredMeasurementResultCount(ippConnection, new System.Func<bool>(ShouldCancel));
                if (countResult.WasCanceled) {
                    HandlePossibleCancelRequest();
                }
                int count = countResult.Value;
                int total = count;
                System.Collections.Generic.List<string> results = new System.Collections.Generic.List<string>(count);
                // Indices run from 1 to count inclusive; a count of 0 skips the loop, so nothing
                // is divided by zero and the buffer holds the bytes of an empty string.
                for (int index = 1; index <= count; index++) {
                    CommandResult<System.Collections.Generic.IEnumerable<string>> readResult = MI3310Tools.ReadMeasurementResult(ippConnection, index, new System.Func<bool>(ShouldCancel));
                    bool wasCanceled = readResult.WasCanceled;
                    if (wasCanceled) {
                        HandlePossibleCancelRequest();
                    }
                    results.AddRange(readResult.Value);
                    // This is an integer percentage of reads done: with a total of 4, the reports
                    // are 25, 50, 75 and 100.
                    ReportProgress(100 * index / total);
                }
                Ion.Sdk.Ici.Data.Projects.IciProject project = new Ion.Sdk.Ici.Data.Projects.IciProject(){Name = ResourceTextDecoder.DecodeText("", 61248)};
                project.Resources.Add((Ion.Sdk.Ici.Data.Projects.IciProjectResource)new Ion.Sdk.Ici.Data.Projects.IciProjectResource.Buffer(ResourceTextDecoder.DecodeText("", 59584), "", System.Text.Encoding.UTF8.GetBytes(string.Join(ResourceTextDecoder.DecodeText("", 63254), (System.Collections.Generic.IEnumerable<string>)results))));
                ReportProgress(100);
                return System.Threading.Tasks.Task.FromResult<Ion.Sdk.Ici.Data.Projects.IciProject>(project);
            } ));
            return task;
        }
        protected override System.Threading.Tasks.Task<Ion.Sdk.Ici.Data.Projects.IciProject> DoWork() => DownloadProject();

        public MI3310DownloadProjectWorker(Ion.Sdk.Ipp.IppConnection ippConnection, Ion.Sdk.Ici.Data.Projects.IciProjectInfo projectInfo, InstrumentChannel instrumentChannel) : base(instrumentChannel) {
            this.ippConnection = ippConnection;
            this.projectInfo = projectInfo;
        }
    }
}
