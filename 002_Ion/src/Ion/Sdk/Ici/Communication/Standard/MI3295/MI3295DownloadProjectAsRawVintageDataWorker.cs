/*
 * Downloads the instrument's identification lines, every stored measurement result and every
 * stored measurement name over one IPP session, and returns them unconverted as two string lists.
 * The instrument info is parsed first because its language picks the text encoding used for all
 * later reads. Results are read by index from 1 up to the reported count, then names likewise,
 * with progress shared across both passes. Each device call takes ShouldCancel, and when a call
 * reports cancellation, HandlePossibleCancelRequest is called before the value is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3295
{
    /// <summary>
    /// Implements the worker to download a project as a a vintage TRD/CND pair
    /// </summary>
    internal class MI3295DownloadProjectAsRawVintageDataWorker : InstrumentChannelWorkerBase<Tuple<List<string>,List<string>>>
    {
        private readonly IppConnection ippConnection;

        public MI3295DownloadProjectAsRawVintageDataWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }

        #region Download as Json
        private Tuple<List<string>,List<string>> DownloadAsJsonProject()
        {
            // The whole exchange runs inside UseIppCommunication, and every command below goes
            // through the connection it passes to the delegate, not through the field.
            return IppTools.UseIppCommunication(ippConnection, delegate (IppConnection ippConnection)
            {
                CommandResult<IEnumerable<string>> instrumentResult = Mi3295Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (instrumentResult.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                IciInstrument ici_instrument = Factories.InstrumentFactory.ParseFromMwhValues(instrumentResult.Value.ToList());

                #region Measurement Results

                // Result and name text is decoded with this encoding, so it must be resolved
                // before either loop starts.
                var encoding = MI3102.Mi3102Tools.GetEncodingByLanguage(ici_instrument.Language);

                CommandResult<int> resultCount = Mi3295Tools.GetStoredMeasurementResultCount(ippConnection, ShouldCancel);
                if (resultCount.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                CommandResult<int> nameCount = Mi3295Tools.GetStoredMeasurementNameCount(ippConnection, ShouldCancel);
                if (nameCount.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                int numberOfResults = resultCount.Value;
                int numberOfNames = nameCount.Value;
                // Progress is spread over results and names together; for 3 results and 2 names,
                // total is 5, so result 1 reports 20, result 3 reports 60 and name 1 reports 80.
                int total = numberOfResults + numberOfNames;

                // Transfer measurement results
                var measurementResults = new List<string>(numberOfResults);
                for (int n = 1; n <= numberOfResults; n++)
                {
                    CommandResult<IEnumerable<string>> result = Mi3295Tools.ReadMeasurementResult(ippConnection, n, encoding, ShouldCancel);
                    if (result.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    measurementResults.AddRange(result.Value);
                    ReportProgress(100 * n / total);
                }

                #endregion Measurement Results

                #region Measurement Names

                var measurementNames = new List<string>(numberOfResults);
                for (int n = 1; n <= numberOfNames; n++)
                {
                    CommandResult<string> result = Mi3295Tools.ReadMeasurementName(ippConnection, n, encoding, ShouldCancel);
                    if (result.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    measurementNames.Add(result.Value);
                    ReportProgress(100 * (n + numberOfResults) / total);
                }

                // When both counts are zero neither loop runs, so the division by total never
                // executes, and completion is still reported here.
                ReportProgress(100);
                #endregion Measurement Names

                var jsonResources = new List<string>();
                if (measurementResults.Any() )
                    jsonResources.AddRange(measurementResults);
                if (measurementNames.Any())
                    jsonResources.AddRange(measurementNames);

                // Item1 holds the raw instrument info lines; Item2 holds all result lines followed
                // by all name lines.
                return new Tuple<List<string>, List<string>>(new List<string>(instrumentResult.Value), new List<string>(jsonResources));
            });
        }
    #endregion Download as Json


        #region Worker Method Override

        /// <summary>
        /// The download runs synchronously within this call, and its tuple becomes the task result.
        /// </summary>
        protected override async System.Threading.Tasks.Task<Tuple<List<string>, List<string>>> DoWork()
        {
            return DownloadAsJsonProject();
        }

        #endregion Worker Method Override
    }
}
