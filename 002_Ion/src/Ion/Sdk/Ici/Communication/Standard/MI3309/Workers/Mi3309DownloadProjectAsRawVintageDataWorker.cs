/*
 * Reads the instrument info and every stored measurement result over one IPP session and returns
 * both as raw string lists, with the info first and the measurement lines second. The stored
 * result count is fetched first. Results are then read one by one by number, starting at 1, with
 * progress reported after each. Every instrument call gets ShouldCancel, and a canceled result
 * goes to HandlePossibleCancelRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Workers;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Workers
{
    class Mi3309DownloadProjectAsRawVintageDataWorker : InstrumentChannelWorkerBase<Tuple<List<string>, List<string>>>
    {
        readonly IppConnection ippConnection;

        Task<Tuple<List<string>, List<string>>> DownloadAsJsonProject()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var instrumentInfoOrCancelResult = Mi3309Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (instrumentInfoOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                // The count has to be known before the loop, because results are addressed by
                // number from 1 up to this count.
                var storedMeasurementResultCountOrCancelResult = Mi3309Tools.GetStoredMeasurementResultCount(ippConnection, ShouldCancel);
                if (storedMeasurementResultCountOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                var measurementResultCount = storedMeasurementResultCountOrCancelResult.Value;

                var totalMeasurementResultCount = measurementResultCount;
                // The count only sets the starting capacity, since a single result can add several
                // lines.
                var measurementResultStrings = new List<string>(measurementResultCount);
                for (int measurementResultNumber = 1; measurementResultNumber <= measurementResultCount; measurementResultNumber++)
                {
                    var measurementResultOrCancelResult = Mi3309Tools.ReadMeasurementResult(ippConnection, measurementResultNumber, ShouldCancel);
                    if (measurementResultOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                    measurementResultStrings.AddRange(measurementResultOrCancelResult.Value);

                    // With 8 results, reading result 2 reports 25. With 0 results the loop never
                    // runs, so there is no division.
                    ReportProgress(100 * measurementResultNumber / totalMeasurementResultCount);
                }


                string projectJsonString = "";
                foreach (var s in measurementResultStrings)
                {
                    if (s.StartsWith("{") && !string.IsNullOrEmpty(projectJsonString)) projectJsonString += "\r\n";
                    projectJsonString += s + " ";
                }

                // Progress ends at 100 even when no results were stored.
                ReportProgress(100);

                var measurementResults = new List<string>();
                if (measurementResultStrings.Any())
                    measurementResults.AddRange(measurementResultStrings);

                // Both lists are new copies, so they do not share storage with the lists built
                // here.
                var ret = new Tuple<List<string>, List<string>>(new List<string>(instrumentInfoOrCancelResult.Value), new List<string>(measurementResults));

                return Task.FromResult(ret);
            });
        }

        protected override Task<Tuple<List<string>, List<string>>> DoWork() => DownloadAsJsonProject();




        public Mi3309DownloadProjectAsRawVintageDataWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
