/*
 * Uploads an IciProject to an MI3295, using either a project given directly or a Workspace
 * converted to a project when the work starts. Inside one IPP session it reads the connected
 * instrument's info, makes that the project's only instrument, and has Mi3295MainProjectTranslator
 * produce resources from the project. After the instrument's internal memory is cleared, the
 * project's own resources and the produced ones are sent line by line, using the encoding for the
 * instrument's language.
 */
using System;
using System.Linq;
using System.Text;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3295.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3295
{
    /// <summary>
    /// Implements the upload project worker
    /// </summary>
    internal class Mi3295UploadProjectWorker : InstrumentChannelWorkerBase<bool>
    {
        private readonly IppConnection ippConnection;
        /// <summary>
        /// Not readonly because DoWork fills it from workspace when the workspace constructor was
        /// used.
        /// </summary>
        private IciProject project;

        private readonly Workspace workspace;
        /// <summary>
        /// Initializes a new instance of the <see cref="Mi3295UploadProjectWorker"/> class.
        /// </summary>
        /// <param name="ippConnection"></param>
        /// <param name="project"></param>
        /// <param name="instrumentChannel"></param>
        public Mi3295UploadProjectWorker(IppConnection ippConnection, IciProject project, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.project = project ?? throw new ArgumentNullException(
                nameof(project), $"{nameof(Mi3295UploadProjectWorker)}: Value ({nameof(project)}) not provided.");
        }
        public Mi3295UploadProjectWorker(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.workspace = workspace ?? throw new ArgumentNullException(
                nameof(workspace), $"{nameof(Mi3295UploadProjectWorker)}: Value ({nameof(workspace)}) not provided.");
        }


        #region Upload

        private bool UploadProject(IciProject project)
        {
            
            return IppTools.UseIppCommunication(ippConnection, delegate (IppConnection ippConnection)
            {
                var translator = new Mi3295MainProjectTranslator();

                project.Instruments.Clear();

                CommandResult<System.Collections.Generic.IEnumerable<string>> instrumentMwhData = Mi3102Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (instrumentMwhData.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }
                var ici_instrument = Factories.InstrumentFactory.ParseFromMwhValues(instrumentMwhData.Value.ToList());
                
                project.Instruments.Add(ici_instrument);

                System.Collections.Generic.IEnumerable<IciProjectResource> resources = translator.Decompile(project);

                var encoding = Mi3102Tools.GetEncodingByLanguage(ici_instrument.Language);

                // Resources already attached to the project go first, followed by those the
                // translator produced.
                var uploadResources = project.Resources.ToList();
                uploadResources.AddRange(resources);

                
                // Clearing happens before any line is sent, and its result is checked only for
                // cancellation.
                CommandResult<bool> clearResult = Mi3102Tools.ClearInternalMemory(ippConnection, ShouldCancel);
                
                if (clearResult.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                ReportProgress(0);
                foreach(IciProjectResource resource in uploadResources)
                {
                    
                    // Each resource is decoded as UTF-8, split on "\r", and its empty pieces are
                    // skipped; "P1\r\r\nP2\r" splits into "P1", "", "\nP2", "", so two lines are
                    // sent and the second keeps its leading "\n".
                    var resourcesContent = Encoding.UTF8.GetString(resource.Read() ).Split('\r');

                    foreach(string line in resourcesContent)
                    {
                        if (string.IsNullOrEmpty(line))
                            continue;

                        // The "\r" removed by the split is put back on each line, and the language
                        // encoding rather than UTF-8 is passed along for sending.
                        var sendResult = Mi3102Tools.UploadStructure(ippConnection, line + '\r', encoding, ShouldCancel);
                        if(sendResult.WasCanceled)
                        { 
                            HandlePossibleCancelRequest();
                        }
                    }

                }
                // Progress is reported only at 0 and 100, not per line.
                ReportProgress(100);

                return true;

            });
            
        }
        #endregion Upload

        #region Worker Method Override

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            if (project == null)
                project = workspace.ToObject<IciProject>();

            return UploadProject(project);

        }

        #endregion Worker Method Override
    }
}
