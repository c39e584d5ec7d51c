using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102
{
    /// <summary>
    /// Upload a project to an instrument: clear its memory and load it with the decompiled project structure
    /// </summary>
    internal class Mi3102UploadProjectWorker : InstrumentChannelWorkerBase<bool>
    {
        /// <summary>
        /// Exactly one of project and workspace is set by the constructors; DoWork fills project
        /// from workspace when needed.
        /// </summary>
        private IppConnection ippConnection;
        private IciProject project;
        private Workspace workspace;

        /// <summary>
        ///     The worker for uploading the project structure to the instrument using IPP communication.
        /// </summary>
        private bool UploadProject(IciProject project)
        {
            return IppTools.UseIppCommunication(ippConnection,ippConnection =>
            {
                var translator = new Mi3102MainProjectTranslator();
                // The caller's project object is changed in place: its instruments are replaced by
                // the one currently connected.
                project.Instruments.Clear();
                var getInstrumentInfoResult = Mi3102Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (getInstrumentInfoResult.WasCanceled) HandlePossibleCancelRequest();

                var instrument = Factories.InstrumentFactory.ParseFromMwhValues(getInstrumentInfoResult.Value.ToList());
                project.Instruments.Add(instrument);

                var encoding = Mi3102Tools.GetEncodingByLanguage(instrument.Language);

                // Single throws unless exactly one variant entry matches the instrument's profile
                // code, so an unknown or duplicated code stops the upload before memory is
                // cleared.
                var modelInfoCurentTimeBased = Ion.Sdk.Ddr.DataDisplayInfos.InstrumentVariantInfoList.Single(c =>
                    c.Code == instrument.ProfileCode);
                // Only the first simple region of the variant is used to build the mask, and at
                // least one region must exist.
                var simpleRegionInfo = modelInfoCurentTimeBased.SimpleRegionInfoList[0];
                var mask = new CommonPocoObjects.RegionChildMask(simpleRegionInfo.Id, simpleRegionInfo.ChildMask);
                var resourceList = translator.Decompile(project, mask);
                var resources = project.Resources.ToList();
                resources.AddRange(resourceList);

                CommandResult<bool> clearInternalMemoryResult = Mi3102Tools.ClearInternalMemory(ippConnection, ShouldCancel);
                if (clearInternalMemoryResult.WasCanceled) HandlePossibleCancelRequest();

                ReportProgress(0);

                //Calculate the total number of lines to be uploaded
                var totalLineCount = 0;
                foreach (var resource in resources)
                    totalLineCount += System.Text.Encoding.UTF8.GetString(resource.Read()).Split(new char[] { '\r' }).Count();

                var lineCounter = 0;
                foreach (var resource in resources)
                {
                    var resourseData = System.Text.Encoding.UTF8.GetString(resource.Read());
                    var resourseSplit = resourseData.Split(new char[] { '\r' });
                    foreach (var line in resourseSplit)
                    {
                        // The counter advances before the empty-line check, so skipped pieces
                        // still move progress forward.
                        lineCounter++;

                        if (string.IsNullOrEmpty(line))
                            continue;

                        // Each line loses its "\r" in the split and gets a carriage return back
                        // here before sending, in the instrument's language encoding.
                        var downloadLineResult = Mi3102Tools.UploadStructure(ippConnection, line + CommonControlCharacters.CarriageReturn, encoding,  ShouldCancel);
                        // Using the example above, progress is 25 after a and 50 after b; the
                        // empty piece reports nothing, and c gives 100.
                        ReportProgress((100 * lineCounter) / totalLineCount);
                        if (downloadLineResult.WasCanceled) HandlePossibleCancelRequest();
                    }
                }
                ReportProgress(100);
                return true;
            });


        }

        /// <summary>
        ///     The actual worker job we do from background thread.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            // The workspace conversion happens on the worker thread at run time, not in the
            // constructor.
            if (project == null) project = workspace.ToObject<IciProject>();
            return UploadProject(project);
        }

        /// <summary>
        /// Fails fast with ArgumentNullException when no project is given.
        /// </summary>
        public Mi3102UploadProjectWorker(IppConnection ippConnection, IciProject project, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.project = project ?? throw new ArgumentNullException("project", $"{this.GetType().Name}: Value (project) not provided.");
        }

        /// <summary>
        /// Fails fast with ArgumentNullException when no workspace is given.
        /// </summary>
        public Mi3102UploadProjectWorker(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.workspace = workspace ?? throw new ArgumentNullException("workspace", $"{this.GetType().Name}: Value (workspace) not provided.");
        }

    }
}
