/*
 * Downloads a project from an MI3309 instrument over an IPP connection. Inside UseIppCommunication
 * it reads the instrument information, then the stored result count, then each result in turn,
 * reporting progress as it goes. It joins the result lines into one text and passes that, with the
 * instrument lines, to Mi3309MainProjectTranslator to build an IciProject. After each read, a
 * canceled result leads to HandlePossibleCancelRequest.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Net.Http;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;

#endregion

namespace Ion.Sdk.Ici.Communication.Standard.MI3309
{
    internal class Mi3309DownloadProjectWorker : InstrumentChannelWorkerBase<IciProject>
    {
        #region private fields

        private IppConnection ippConnection;
        private IciProjectInfo projectInfo;

        #endregion


        #region private methods


        private IciProject DownloadProject()
        {
            return
                IppTools.UseIppCommunication(ippConnection, ippConnection =>
                {

                    var result = Mi3309Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                    if (result.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }

                    var resultCount = Mi3309Tools.GetStoredMeasurementResultCount(ippConnection, ShouldCancel);
                    if (resultCount.WasCanceled)
                    {
                        HandlePossibleCancelRequest();
                    }
                    var count = resultCount.Value;
                    var totalCount = count;
                    var builder = new List<string>(count);

                    // Results are numbered from 1 to count inclusive. When the count is zero the
                    // loop is skipped, so the division in the progress call never runs with a zero
                    // divisor.
                    for (int z = 1; z <= count; z++)
                    {
                        var measurementStrings = Mi3309Tools.ReadMeasurementResult(ippConnection, z, ShouldCancel);
                        if (measurementStrings.WasCanceled)
                        {
                            HandlePossibleCancelRequest();
                        }

                        builder.AddRange(measurementStrings.Value);

                        // Integer division gives whole percentages; for example, with 3 results
                        // the values reported are 33, 66 and 100.
                        ReportProgress((100 * z) / totalCount);
                    }

                    string resultString = "";
                    // A line starting with "A" begins a new result block, so a "\r\n" is put
                    // before it unless it is the first line, and every line ends with "\r". For
                    // example, ["A1","x","A2"] becomes "A1\rx\r\r\nA2\r".
                    foreach (var b in builder)
                    {
                        if (b.StartsWith("A") && !string.IsNullOrEmpty(resultString))
                        {
                            resultString += "\r\n";
                        }
                        resultString += b + "\r";
                    }

                    // The translator receives two UTF-8 buffers named "results" and
                    // "instrumentData"; the instrument lines are joined with "\r". The capacity of
                    // 1 is only the initial size, and the list holds both entries.
                    var rscs =
                        new List<IciProjectResource>(1)
                        {new IciProjectResource.Buffer("results","",System.Text.Encoding.UTF8.GetBytes(resultString)),
                          new IciProjectResource.Buffer("instrumentData","",System.Text.Encoding.UTF8.GetBytes(string.Join("\r",result.Value)))
                        };

                    var translator = new Mi3309MainProjectTranslator();
                    var project = translator.Compile(rscs);
                    // Progress reaches 100 again only after compilation, even if the loop already
                    // reported 100.
                    ReportProgress(100);
                    return project;
                });

        }

		#endregion

		#region protected methods

		/// <summary>
		/// No await occurs, so the whole download runs synchronously on the thread that calls
		/// DoWork.
		/// </summary>
		protected override async System.Threading.Tasks.Task<IciProject> DoWork()
		{
			return DownloadProject();
		}

		#endregion

        #region .ctors

        public Mi3309DownloadProjectWorker(IppConnection ippConnection, IciProjectInfo projectInfo, InstrumentChannel instrumentChannel) 
			: base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.projectInfo = projectInfo;
        }

        #endregion
    }
}
