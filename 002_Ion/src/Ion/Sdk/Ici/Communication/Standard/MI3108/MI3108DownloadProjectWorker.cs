/*
 * Downloads the stored measurements of an MI3108 instrument over an IPP connection and turns them
 * into an IciProject. DoWork calls DownloadProject. DownloadProject reads the instrument info to
 * choose a text encoding and asks for the result and name counts. It then reads every result and
 * every name by 1-based index, reporting progress as it goes. The collected lines are regrouped
 * into three UTF-8 buffers named results, names and instrumentData, from which
 * Mi3108MainProjectTranslator.Compile builds the project. Each device call passes ShouldCancel, so
 * a cancel request is checked between steps.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3108.Translator;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108
{
    internal class MI3108DownloadProjectWorker
        : InstrumentChannelWorkerBase<IciProject>
    {
        private IppConnection ippConnection;

        private IciProject DownloadProject()
        {
            // The lambda parameter shadows the field, so every call below uses the connection
            // handed in by IppTools.UseIppCommunication, whose return value is the compiled
            // project.
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var instrumentInfoCommandResult = Mi3102Tools.GetInstrumentInfo(ippConnection, () => { return ShouldCancel(); });
                if (instrumentInfoCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }
                var instrument = InstrumentFactory.ParseFromMwhValues(instrumentInfoCommandResult.Value.ToList());
                // The language reported by the instrument picks the encoding used to decode the
                // result and name text read below.
                var encoding = Mi3102Tools.GetEncodingByLanguage(instrument.Language);

                var resultCountCommandResult = Mi3102Tools.GetStoredMeasurementResultCount(ippConnection, () => { return ShouldCancel(); });
                if (resultCountCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                var nameCountCommandResult = Mi3102Tools.GetStoredMeasurementNameCount(ippConnection, () => { return ShouldCancel(); });
                if (nameCountCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                var resultCount = resultCountCommandResult.Value;
                var nameCount = nameCountCommandResult.Value;
                // Both loops share one progress scale. With 3 results and 1 name, total is 4, and
                // reports go 25, 50, 75, then 100 for the name. If both counts are 0, neither loop
                // runs, so the division never happens.
                var total = resultCount + nameCount;

                var resultValueLines = new List<string>(resultCount);
                for (int i = 1; i <= resultCount; i++)
                {
                    var resultValuesCommandResult = Mi3102Tools.ReadMeasurementResult(ippConnection, i, encoding, () => { return ShouldCancel(); });
                    if (resultValuesCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                    resultValueLines.AddRange(resultValuesCommandResult.Value);

                    ReportProgress(100 * i / total);
                }

                var resultNameLines = new List<string>(resultCount);
                for (int i = 1; i <= nameCount; i++)
                {
                    var resultNameCommandResult = Mi3102Tools.ReadMeasurementName(ippConnection, i, encoding, () => { return ShouldCancel(); });
                    if (resultNameCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                    resultNameLines.Add(resultNameCommandResult.Value);
                    ReportProgress(100 * (i + resultCount) / total);
                }

                // Value lines are joined with \r after each one. A line starting with "P" that is
                // not the first gets an extra \r\n before it, so ["P1","A","P2"] becomes
                // "P1\rA\r\r\nP2\r".
                var resultFragmented = "";
                foreach (var valueLine in resultValueLines)
                {
                    if (valueLine.StartsWith("P") && !string.IsNullOrEmpty(resultFragmented))
                        resultFragmented += "\r\n";
                    resultFragmented += valueLine + "\r";
                }

                var nameFragmented = "";
                foreach (var nameLine in resultNameLines)
                {
                    // Names use the same grouping, with "S" marking the start of each new group
                    // after the first.
                    if (nameLine.StartsWith("S") && !string.IsNullOrEmpty(nameFragmented))
                        nameFragmented += "\r\n";
                    nameFragmented += nameLine + "\r";
                }

                var resources = new List<IciProjectResource>(3)
                {
                    new IciProjectResource.Buffer("results", "", Encoding.UTF8.GetBytes(resultFragmented)),
                    new IciProjectResource.Buffer("names", "", Encoding.UTF8.GetBytes(nameFragmented)),
                    new IciProjectResource.Buffer("instrumentData", "", Encoding.UTF8.GetBytes(string.Join("\r", instrumentInfoCommandResult.Value))),
                };

                var translator = new Mi3108MainProjectTranslator();
                var result = translator.Compile(resources);
                ReportProgress(100);
                return result;
            });
        }

        protected override async System.Threading.Tasks.Task<IciProject> DoWork()
        {
            return DownloadProject();
        }

        public MI3108DownloadProjectWorker(
            IppConnection ippConnection,
            IciProjectInfo projectInfo,
            InstrumentChannel instrumentChannel
        ) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
