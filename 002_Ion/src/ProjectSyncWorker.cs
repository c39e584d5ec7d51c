/*
 * Reads the connected instrument's identity into a project and then uploads every resource line to
 * the instrument. When the worker was built from a workspace, DoWork first turns it into a
 * project, then runs the whole transfer inside one IPP session of the connection. Inside that
 * session the instrument list is replaced, resources are produced from the project, the
 * instrument's internal memory is cleared and each non-empty line is uploaded in order. Progress
 * is reported at 0 before uploading and at 100 after it.
 */
using Ion.Sdk.Ici.Communication.Standard.MI3295.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

internal class ProjectSyncWorker : InstrumentChannelWorkerBase<bool>
{
    #region Fields

    private readonly IppConnection ippConnection;
    /// <summary>
    /// Not readonly because DoWork fills it from the workspace when the project constructor was not
    /// used.
    /// </summary>
    private IciProject project;
    private Workspace workspace;

    #endregion

    #region Constructors

    public ProjectSyncWorker(IppConnection ippConnection, IciProject project, InstrumentChannel instrumentChannel)
        : base(instrumentChannel)
    {
        this.ippConnection = ippConnection;
        // Each constructor sets only one of project and workspace, so DoWork tells them apart by
        // project being null.
        this.project = project ?? throw new ArgumentNullException(nameof(project), "Expected a valid project to work with.");
    }

    public ProjectSyncWorker(IppConnection ippConnection, Workspace workspace, InstrumentChannel instrumentChannel)
        : base(instrumentChannel)
    {
        this.ippConnection = ippConnection;
        this.workspace = workspace ?? throw new ArgumentNullException(nameof(workspace), "Expected a valid workspace to work with.");
    }

    #endregion

    protected override async Task<bool> DoWork()
    {
        //// Create project if this is a worker for adhoc instrument data download
        if (this.project == null)
        {
            IciProject iciProject = await ((IObjectInitializer<IciProject>)this.workspace).ToObjectAsync<IciProject>();
            this.project = iciProject ?? this.project;
        }

        return await this.DownloadInstrumentData(this.project);
    }

    private async Task<bool> DownloadInstrumentData(IciProject iciProject)
    {
        return await this.ippConnection.UseIppCommunication(
            (ippConnection2) =>
            {
                var translator = new Mi3295MainProjectTranslator();

                // Cleared so that the single instrument just queried is the only one the
                // translator sees.
                iciProject.Instruments.Clear();

                var response1 = StandardInstrumentCommands.GetInfo(ippConnection2, this.ShouldCancel);
                if (response1.WasCanceled)
                {
                    this.HandlePossibleCancelRequest();
                }
                IciInstrument instrument = InstrumentFactory.ParseFromMwhValues(response1.Value.ToList());

                iciProject.Instruments.Add(instrument);

                // Runs after the instrument is added, so the generated resources match the
                // connected instrument.
                var resources = translator.Decompile(iciProject);

                Encoding encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

                var uploadResources = iciProject.Resources.ToList();
                // The project's existing resources are uploaded first, then the generated ones.
                uploadResources.AddRange(resources);

                var response = StandardInstrumentCommands.ClearInternalMemory(ippConnection2, this.ShouldCancel);

                if (response.WasCanceled)
                {
                    this.HandlePossibleCancelRequest();
                }

                this.ReportProgress(0);

                foreach (var instrumentDataFile in uploadResources)
                {
                    // Content is split on carriage return only, so "A\rB\r" gives "A", "B" and an
                    // empty string, and only the first two are uploaded.
                    var fileNames = Encoding.UTF8.GetString(instrumentDataFile.Read()).Split('\r');

                    for (var fileIndex = 0; fileIndex < fileNames.Length; fileIndex++)
                    {
                        var resourceName = fileNames[fileIndex];
                        if (!string.IsNullOrEmpty(resourceName))
                        {
                            // The text encoding comes from the instrument's reported language.
                            var uploadResponse = StandardInstrumentCommands.UploadStructure(ippConnection2, resourceName, encoding, this.ShouldCancel);
                            if (uploadResponse.WasCanceled)
                            {
                                this.HandlePossibleCancelRequest();
                            }
                        }
                    }
                }

                this.ReportProgress(100);
                // The session callback always ends with true.
                return Task.FromResult(true);
            });
    }
}
