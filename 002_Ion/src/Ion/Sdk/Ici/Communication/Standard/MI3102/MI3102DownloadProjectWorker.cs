/*
 * Downloads an instrument's stored data over IPP and compiles it into an IciProject. Inside
 * IppTools.UseIppCommunication it reads the instrument info, whose language picks the decoding
 * encoding, then the result and name counts, then each result and name by number from 1, checking
 * for cancellation after every call. The result lines and the name lines are each joined into one
 * carriage-return separated text, with an extra line break before every new record. Those texts
 * and the instrument info become three UTF-8 buffers, which Mi3102MainProjectTranslator.Compile
 * turns into the project. Progress follows the read loops and reaches 100 only after compiling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102
{
    /// <summary>
    /// Download a project from an instrument, built from the instrument info, the measurements and measurement names
    /// </summary>
     internal class MI3102DownloadProjectWorker : InstrumentChannelWorkerBase<IciProject>
    {
        private readonly IppConnection ippConnection;
        /// <summary>
        /// Kept from the constructor; the download below does not read it.
        /// </summary>
        private readonly IciProjectInfo projectInfo;


        /// <summary>
        ///     The worker for downloading the project from an instrument using IPP communication.
        /// </summary>
        private IciProject DownloadProject()
        {
            // Reading and compiling all happen inside this call, so the connection is used only
            // for the duration of the lambda.
            return IppTools.UseIppCommunication(ippConnection,ippConnection =>
            {
                // Get instrument info            
                CommandResult<IEnumerable<string>> getInstrumentInfoResult = Mi3102Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (getInstrumentInfoResult.WasCanceled) HandlePossibleCancelRequest();

                IciInstrument iciIistrument = Factories.InstrumentFactory.ParseFromMwhValues(getInstrumentInfoResult.Value);
                
                // Results and names are decoded with the encoding tied to the instrument's
                // language, and fall back to UTF-8 for an unknown language.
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
                // Measurements are numbered from 1; each one may return several lines.
                for (int i = 1; i <= resultCount; i++)
                {
                    var result = Mi3102Tools.ReadMeasurementResult(ippConnection, i, encoding, ShouldCancel);
                    if (result.WasCanceled) HandlePossibleCancelRequest();
                    resultList.AddRange(result.Value);
                    // Percent of results plus names read so far, using integer division, for
                    // example 2 of 8 items gives 25.
                    ReportProgress(100 * i / totalCount);
                }

                // Load the individual measurement names
                var nameList = new List<string>(resultCount);
                for (int i = 1; i <= nameCount; i++)
                {
                    // Progress continues from where the result loop stopped, because i is offset
                    // by resultCount.
                    var result = Mi3102Tools.ReadMeasurementName(ippConnection, i, encoding , ShouldCancel);
                    if (result.WasCanceled) HandlePossibleCancelRequest();
                    nameList.Add(result.Value);
                    ReportProgress(100 * (i + resultCount) / totalCount);
                }

                // Joins result lines with "\r" and adds "\r\n" before each later line starting
                // with "P". For ["P1", "x", "P2"] this gives "P1\rx\r\r\nP2\r". The first line
                // never gets the extra break because resultText is still empty then.
                var resultText = "";
                foreach (var s in resultList)
                {
                    if (s.StartsWith("P") && !string.IsNullOrEmpty(resultText))
                        resultText += "\r\n";
                    resultText = resultText + s + "\r";
                }

                // Same joining for names, with "S" as the record start: ["S1", "S2"] becomes
                // "S1\r\r\nS2\r".
                var nameText = "";
                foreach (var s in nameList)
                {
                    if (s.StartsWith("S") && !string.IsNullOrEmpty(nameText))
                        nameText += "\r\n";
                    nameText = nameText + s + "\r";
                }
                
                // The translator receives the three resources by these names. Text decoded with
                // the instrument encoding is re-encoded as UTF-8 here, and the instrument info
                // lines are joined with "\r" without a trailing separator.
                var resources = new List<IciProjectResource>(3)
                {
                    new IciProjectResource.Buffer("results","", System.Text.Encoding.UTF8.GetBytes(resultText)),
                    new IciProjectResource.Buffer("names","",System.Text.Encoding.UTF8.GetBytes(nameText)),
                    new IciProjectResource.Buffer("instrumentData","",System.Text.Encoding.UTF8.GetBytes(string.Join("\r", getInstrumentInfoResult.Value)))
                };

                // Compiling runs after all reads, so a cancel or communication failure during
                // reading means no project is built.
                var translator = new Mi3102MainProjectTranslator();
                var project = translator.Compile(resources);

                // Reported only after Compile returns, so 100 means the project object exists.
                ReportProgress(100);
                return project;
            });


        }

        /// <summary>
        ///     The actual worker job we do from background thread.
        /// </summary>
        protected override async System.Threading.Tasks.Task<IciProject> DoWork()
        {
            return DownloadProject();
        }

        /// <summary>
        /// projectInfo is stored but not checked for null.
        /// </summary>
        public MI3102DownloadProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.projectInfo = projectInfo;
        }

    }
}
