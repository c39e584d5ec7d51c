/*
 * Downloads the instrument info and all stored measurement results over one IPP session and
 * compiles them into an IciProject. The results are read by number from 1 to the stored count, and
 * their lines are joined into one text. That text and the instrument info are wrapped as two
 * in-memory resources with fixed .ini names and passed to Mi3309MainProjectTranslator.Compile,
 * whose result is returned. Instrument calls get ShouldCancel, and a canceled result goes to
 * HandlePossibleCancelRequest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Workers
{
    class Mi3309DownloadProjectWorker : InstrumentChannelWorkerBase<IciProject>
    {
        readonly IppConnection ippConnection;
        readonly IciProjectInfo projectInfo;

        Task<IciProject> DownloadProject()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var instrumentInfoOrCancelResult = Mi3309Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (instrumentInfoOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                var storedMeasurementResultCountOrCancelResult = Mi3309Tools.GetStoredMeasurementResultCount(ippConnection, ShouldCancel);
                if (storedMeasurementResultCountOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                var measurementResultCount = storedMeasurementResultCountOrCancelResult.Value;

                var totalMeasurementResultCount = measurementResultCount;
                var measurementResultStrings = new List<string>(measurementResultCount);
                for (int measurementResultNumber = 1; measurementResultNumber <= measurementResultCount; measurementResultNumber++)
                {
                    var measurementResultOrCancelResult = Mi3309Tools.ReadMeasurementResult(ippConnection, measurementResultNumber, ShouldCancel);
                    if (measurementResultOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                    measurementResultStrings.AddRange(measurementResultOrCancelResult.Value);

                    // With 4 results progress goes 25, 50, 75, 100. With none the loop is skipped,
                    // so the division never runs.
                    ReportProgress(100 * measurementResultNumber / totalMeasurementResultCount);
                }

                string projectJsonString = "";
                foreach (var s in measurementResultStrings)
                {
                    // Each line is followed by a space, and a line starting with '{' begins on a
                    // new CRLF line unless it is the first. For example, '{a', 'b', '{c' gives '{a
                    // b ', then a CRLF, then '{c '.
                    if(s.StartsWith("{") && !string.IsNullOrEmpty(projectJsonString)) projectJsonString += "\r\n";
                    projectJsonString += s + " ";
                }

                // The first buffer holds the joined results as UTF-8 and the second holds the
                // instrument info joined with spaces. The capacity of 1 is only the initial size.
                var iciProjectResources = new List<IciProjectResource>(1)
                {
                    new IciProjectResource.Buffer("RM6401 I_Main - InstrumentInfo.ini", "", Encoding.UTF8.GetBytes(projectJsonString)),
                    new IciProjectResource.Buffer("RM6401 I_Main - SimulationInfo.ini", "", Encoding.UTF8.GetBytes(string.Join(" ", instrumentInfoOrCancelResult.Value)))
                };


                var mi3309ProjectTranslator = new Mi3309MainProjectTranslator();

                var compiledIciProject = mi3309ProjectTranslator.Compile(iciProjectResources);

                ReportProgress(100);

                return Task.FromResult(compiledIciProject);
            });
        }

        protected override Task<IciProject> DoWork() => DownloadProject();




        public Mi3309DownloadProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.projectInfo = projectInfo;
        }
    }
}
