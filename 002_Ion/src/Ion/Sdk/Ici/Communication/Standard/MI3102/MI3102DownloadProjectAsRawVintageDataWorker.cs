/*
 * Reads an instrument's identity and its stored measurement data over an IPP connection and
 * returns them as raw text lines. All the work runs inside IppTools.UseIppCommunication. It reads
 * the instrument info first, because its language picks the text encoding, then the result and
 * name counts, then each result and each name by number starting at 1. Cancellation is checked
 * after every instrument call, and progress is reported against results plus names. The returned
 * tuple holds the instrument info lines, and separately all result lines followed by all name
 * lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102
{
    /// <summary>
    /// Download the instrument info from an instrument, plus the raw measurements and measurement names
    /// </summary>
    internal class MI3102DownloadProjectAsRawVintageDataWorker : InstrumentChannelWorkerBase<Tuple<List<string>, List<string>>>
    {
        /// <summary>
        /// Connection supplied by the caller; every instrument command below is sent through it.
        /// </summary>
        private readonly IppConnection ippConnection;


        /// <summary>
        /// The worker for downloading the instrument info and the raw measurement lines using IPP communication.
        /// </summary>
        private Tuple<List<string>, List<string>> DownloadAsJsonProject()
        {
            return IppTools.UseIppCommunication<Tuple<List<string>, List<string>>>(ippConnection, ippConnection =>
            {
                // Get instrument info            
                CommandResult<IEnumerable<string>> getInstrumentInfoResult = Mi3102Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (getInstrumentInfoResult.WasCanceled) HandlePossibleCancelRequest();

                IciInstrument iciIistrument = Factories.InstrumentFactory.ParseFromMwhValues(getInstrumentInfoResult.Value.ToList());

                // The language reported by the instrument selects the encoding for decoding
                // results and names; a language not in the table falls back to UTF-8.
                var encoding = Mi3102Tools.GetEncodingByLanguage(iciIistrument.Language);

                // Get count of stored measurement results
                var getStoredMeasurementResultCountResult = Mi3102Tools.GetStoredMeasurementResultCount(ippConnection, ShouldCancel);
                if (getStoredMeasurementResultCountResult.WasCanceled) HandlePossibleCancelRequest();
                // Get count of stored measurement names
                var getStoredMeasurementNameCountResult = Mi3102Tools.GetStoredMeasurementNameCount(ippConnection, ShouldCancel);
                if (getStoredMeasurementNameCountResult.WasCanceled) HandlePossibleCancelRequest();

                var resultCount = getStoredMeasurementResultCountResult.Value;
                var nameCount = getStoredMeasurementNameCountResult.Value;
                var totalCount = resultCount + nameCount;
                // Load the individual measurement results
                var resultList = new List<string>(resultCount);
                // Numbering starts at 1. A single result can come back as several lines, so
                // AddRange keeps all of them in instrument order.
                for (int i = 1; i <= resultCount; i++)
                {
                    var result = Mi3102Tools.ReadMeasurementResult(ippConnection, i, encoding, ShouldCancel);
                    if (result.WasCanceled) HandlePossibleCancelRequest();
                    resultList.AddRange(result.Value);
                    // Integer percentage over results plus names: with 3 results and 1 name this
                    // reports 25, 50 and 75 here, then 100 in the name loop. If both counts are 0,
                    // neither loop runs and no division takes place.
                    ReportProgress(100 * i / totalCount);
                }

                // Load the individual measurement names
                var nameList = new List<string>(resultCount);
                for (int i = 1; i <= nameCount; i++)
                {
                    // Each name arrives as one line, so it is added singly rather than by range.
                    var result = Mi3102Tools.ReadMeasurementName(ippConnection, i, encoding, ShouldCancel);
                    if (result.WasCanceled) HandlePossibleCancelRequest();
                    nameList.Add(result.Value);
                    ReportProgress(100 * (i + resultCount) / totalCount);
                }
                ReportProgress(100);

                // Result lines are placed before name lines in the combined list.
                var measurementsAndNames = new List<string>();
                if (resultList.Any()) measurementsAndNames.AddRange(resultList);
                if (nameList.Any()) measurementsAndNames.AddRange(nameList);

                // Item1 is a new list copied from the instrument info lines; Item2 is a new list
                // copied from the combined results and names.
                var wrapper = new Tuple<List<string>, List<string>>(new List<string>(getInstrumentInfoResult.Value), new List<string>(measurementsAndNames));
                return wrapper;
            });
        }

        /// <summary>
        ///     The actual worker job we do from background thread.
        /// </summary>
        protected override async System.Threading.Tasks.Task<Tuple<List<string>, List<string>>> DoWork()
        {
            // There is no await here, so the whole download runs synchronously before the returned
            // task completes.
            return DownloadAsJsonProject();
        }

        public MI3102DownloadProjectAsRawVintageDataWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }

    }
}
