using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3108.Translator;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

/// <summary>
/// Class that will perform the communication necessary to send a project to the connected instrument.
/// </summary>
internal class Mi3108ProjectSendWorker : InstrumentChannelWorkerBase<bool>
{
    #region Private member variables

    /// <summary>
    /// The ipp connection to use
    /// </summary>
    private IppConnection _connection;

    /// <summary>
    /// The project to send.
    /// </summary>
    private IciProject _project;

    /// <summary>
    /// The workspace to read the project from
    /// </summary>
    private Workspace _workspace;

    #endregion
    #region Constructors

    /// <summary>
    /// Create an instance of the worker which will send a specified project.
    /// </summary>
    /// <param name="connection">The ipp connection to use</param>
    /// <param name="project">The project to send</param>
    /// <param name="parent">The parent communication channel.</param>
    public Mi3108ProjectSendWorker(IppConnection connection, IciProject project, InstrumentChannel parent) : base(parent)
    {
        _connection = connection;

        if (project == null) throw new ArgumentNullException(nameof(project));
        _project = project;
    }

    /// <summary>
    /// Create an instance of the worker which will translate the workspace into a project and send it.
    /// </summary>
    /// <param name="connection">The ipp connection to use</param>
    /// <param name="workspace">The initialized workspace.</param>
    /// <param name="parent">The parent communication channel.</param>
    public Mi3108ProjectSendWorker(IppConnection connection, Workspace workspace, InstrumentChannel parent) : base(parent)
    {
        _connection = connection;

        if (workspace == null) throw new ArgumentNullException(nameof(workspace));
        _workspace = workspace;
    }

    #endregion
    #region Private member methods

    /// <summary>
    /// Send the given project over the ipp connection
    /// </summary>
    /// <param name="project">The project to send</param>
    /// <returns>Awaitable task indicating the results of the operation.</returns>
    private Task<bool> SendProject(IciProject project)
    {
        return _connection.UseIppCommunication(connection => ImportProject(connection, project));
    }

    /// <summary>
    /// Send the whole project from memory to the instrument
    /// </summary>
    /// <param name="connection">The connection to the instrument</param>
    /// <param name="project">The project to send</param>
    /// <returns>A task that returns true on completion</returns>
    private Task<bool> ImportProject(IppConnection connection, IciProject project)
    {
        var translator = new Mi3108MainProjectTranslator();
        project.Instruments.Clear();

        //Get the values from the instrument for summary info
        var infoResult = StandardInstrumentCommands.GetInfo(connection, ShouldCancel);
        if (infoResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }
        var instrument = InstrumentFactory.ParseFromMwhValues(infoResult.Value.ToList());
        project.Instruments.Add(instrument);

        //Decode the language
        var encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

        var simpleRegionInfo = DataDisplayInfos.InstrumentVariantInfoList.Single(a => a.Code == instrument.ProfileCode).SimpleRegionInfoList[0];
        var regionChildMask = new RegionChildMask(simpleRegionInfo.Id, (long)simpleRegionInfo.ChildMask);

        //Get the values from the project for resources
        var userResources = translator.Decompile(project, regionChildMask);

        //Now remember the values retrieved
        var resources = project.Resources.ToList();
        resources.AddRange(userResources);

        var clearResult = StandardInstrumentCommands.ClearInternalMemory(connection, ShouldCancel);
        if (clearResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        ReportProgress(0);

        //count the number of lines in total
        var totalLines = 0;
        foreach (var item in resources)
        {
            totalLines += Encoding.UTF8.GetString(item.Read()).Split('\r').Length;
        }
        var linesDownloaded = 0;

        ChannelCommands.ConfigureDebugging(connection, true, encoding, ShouldCancel);

        //Now send each file down to the instrument
        foreach (var existingFileData in resources)
        {
            var splitLines = Encoding.UTF8.GetString(existingFileData.Read()).Split('\r');
            foreach (var line in splitLines)
            {
                linesDownloaded++;
                var lineString = line;
                if (string.IsNullOrEmpty(lineString)) continue;
                var downloadString = String.Concat(lineString.Remove(lineString.LastIndexOf(';')), ";PC");
                var requestTask = ChannelCommands.ConfigureExperimentFiles(connection, downloadString, encoding, ShouldCancel);
                ReportProgress(100 * linesDownloaded / totalLines);
                if (requestTask.WasCanceled)
                {
                    ChannelCommands.ConfigureDebugging(connection, false, encoding, ShouldCancel);
                    HandlePossibleCancelRequest();
                }
                if (!requestTask.Value)
                {
                    ChannelCommands.ConfigureDebugging(connection, false, encoding, ShouldCancel);
                    throw new InstrumentChannelCommunicationException();
                }
            }
        }
        ChannelCommands.ConfigureDebugging(connection, false, encoding, ShouldCancel);
        ReportProgress(100);
        return Task.FromResult(true);
    }

    #endregion
    #region Base overrides

    /// <summary>
    /// Do all the work for this worker, and returns an awaitable task indicating the results.
    /// </summary>
    /// <returns>Awaitable task indicating the results of the operation.</returns>
    protected override async Task<bool> DoWork()
    {
        //If the project is not currently set, then get the translated project from the workspace
        //NOTE: This could take a while because it is asynchronous.
        if (null == _project)
        {
            _project = await _workspace.ToObjectAsync<IciProject>();
        }

        return await SendProject(_project);
    }
    #endregion
}
