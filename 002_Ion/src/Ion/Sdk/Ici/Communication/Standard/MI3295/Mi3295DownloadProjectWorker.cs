/*
 * Downloads the stored measurement results and names from an MI3295 over one IPP session and turns
 * them into an IciProject. The instrument info is read first and parsed to find its language,
 * which selects the encoding for reading result and name text. Results are then read by index,
 * then names, and each set is joined into a carriage-return separated text block. Those two blocks
 * plus the instrument info become three named UTF-8 buffers that Mi3295MainProjectTranslator
 * compiles into the returned project. Progress runs across both read loops and ends at 100 after
 * compiling.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3295.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.MI3295
{
    /// <summary>
    /// Implements the worker to download a project
    /// </summary>
    internal class Mi3295DownloadProjectWorker : InstrumentChannelWorkerBase<IciProject>
    {
        private readonly IppConnection ippConnection;
        private readonly IciProjectInfo projectInfo;

        public Mi3295DownloadProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.projectInfo = projectInfo;
        }

        private IciProject DownloadProject()
        {
            return IppTools.UseIppCommunication(ippConnection, delegate (IppConnection ippConnection)
            {
                CommandResult<IEnumerable<string>> instrumentResult = Mi3295Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                CommandResult<int> resultcount = Mi3295Tools.GetStoredMeasurementResultCount(ippConnection, ShouldCancel);
                CommandResult<int> namecount = Mi3295Tools.GetStoredMeasurementNameCount(ippConnection, ShouldCancel);
                if (resultcount.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                IciInstrument ici_instrument = Factories.InstrumentFactory.ParseFromMwhValues(instrumentResult.Value.ToList());

                var encoding = MI3102.Mi3102Tools.GetEncodingByLanguage(ici_instrument.Language);

                // totalBytesCount takes the stored result count and totalCount the stored name
                // count; their sum, totalTransmittedBytesCount, is the progress divisor, so with 4
                // results and 4 names, result 2 reports 25 and name 2 reports 75.
                int totalBytesCount = resultcount.Value;
                int totalTransmittedBytesCount = totalBytesCount + namecount.Value;
                int totalCount = namecount.Value;

                // Transfer measurement results
                var measurementResults = new List<string>(totalBytesCount);
                for (int n = 1; n <= totalBytesCount; n++)
                {
                    CommandResult<IEnumerable<string>> result = Mi3295Tools.ReadMeasurementResult(ippConnection, n, encoding, ShouldCancel);
                    if (result.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    measurementResults.AddRange(result.Value);
                    ReportProgress(100 * n / totalTransmittedBytesCount);
                }

                // Transfer measurement names
                var measurementNames = new List<string>(totalBytesCount);
                for (int n = 1; n <= totalCount; n++)
                {
                    CommandResult<string> result = Mi3295Tools.ReadMeasurementName(ippConnection, n, encoding, ShouldCancel);
                    if (result.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    measurementNames.Add(result.Value);
                    ReportProgress(100 * (n + totalBytesCount) / totalTransmittedBytesCount);
                }

                // Each line gets a trailing "\r", and a line starting with "P" that is not the
                // first is preceded by "\r\n"; lines "P1", "A", "P2" become "P1\rA\r\r\nP2\r".
                var resultString = "";
                foreach (var line in measurementResults)
                {
                    if (line.StartsWith("P") && !string.IsNullOrEmpty(resultString))
                        resultString += "\r\n";
                    resultString += line + "\r";
                }
                var nameString = "";
                foreach (var line in measurementNames)
                {
                    // Names use the same scheme, with each line starting with "S" opening a new
                    // "\r\n"-separated group.
                    if (line.StartsWith("S") && !string.IsNullOrEmpty(nameString))
                        nameString += "\r\n";
                    nameString += line + "\r";
                }

                // The buffer names match the Mi3295Utility.Defaults constants; instrument info
                // lines are joined with "\r" and get no trailing separator, unlike the other two
                // blocks.
                var projectResourceMainDevice = new List<IciProjectResource>(2)
                {
                    new IciProjectResource.Buffer("results", string.Empty, Encoding.UTF8.GetBytes(resultString)),
                    new IciProjectResource.Buffer("names", string.Empty, Encoding.UTF8.GetBytes(nameString)),
                    new IciProjectResource.Buffer("instrumentData", string.Empty, Encoding.UTF8.GetBytes(string.Join("\r", instrumentResult.Value)))
                };


                var translator = new Mi3295MainProjectTranslator();
                IciProject project = translator.Compile(projectResourceMainDevice);
                // Completion is reported only after the translator has compiled the project.
                ReportProgress(100);
                return project;

            });
        }
        
        #region Worker Method Override

        protected override async System.Threading.Tasks.Task<IciProject> DoWork()
        {
            return DownloadProject();
        }

        #endregion Worker Method Override
    }
}
