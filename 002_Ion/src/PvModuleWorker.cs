using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3108.Translator;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ipp;

/// <summary>
/// Class that will perform the communication necessary to send the PV modules to the connected instrument.
/// </summary>
internal class PvModuleWorker : InstrumentChannelWorkerBase<bool>
{
    #region Private member variables

    /// <summary>
    /// The ipp connection to use
    /// </summary>
    private readonly IppConnection _connection;

    /// <summary>
    /// The PV modules to send
    /// </summary>
    private IEnumerable<IciPvModule> _pvModules;

    #endregion
    #region Constructors

    /// <summary>
    /// Create an instance of the worker to send PV modules to the specified connection.
    /// </summary>
    /// <param name="connection">The ipp connection to use</param>
    /// <param name="parent">The parent communication channel.</param>
    /// <param name="pvModules">The PV modules to send</param>
    public PvModuleWorker(IppConnection connection, InstrumentChannel parent, IEnumerable<IciPvModule> pvModules) : base(parent)
    {
        _connection = connection;
        _pvModules = pvModules;
    }

    #endregion
    #region Private member methods

    /// <summary>
    /// Send the PV modules over the ipp connection
    /// </summary>
    /// <returns>Awaitable task indicating the results of the operation.</returns>
    private Task<bool> TransferPvModules()
    {
        return _connection.UseIppCommunication(SendPvModulesAsync);
    }

    /// <summary>
    /// Send the PV modules from the memory and into the instrument
    /// </summary>
    /// <param name="connection">The connection to the instrument</param>
    /// <returns>A task that returns true on completion, false if the instrument refused</returns>
    private Task<bool> SendPvModulesAsync(IppConnection connection)
    {
        var translator = new Mi3108MainProjectTranslator();

        var pvModulesImages = translator.DecompilePvModules(_pvModules);
        var pvModuleBin = pvModulesImages.FirstOrDefault(a => a.Name == Mi3108CommandFactory.ModuleConstants.PvModulesKey);
        var lines = Encoding.UTF8.GetString(pvModuleBin.Read()).Split(new[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        var infoResult = StandardInstrumentCommands.GetInfo(connection, ShouldCancel);
        if (infoResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }

        var instrument = InstrumentFactory.ParseFromMwhValues(infoResult.Value.ToList());
        var currentLanguage = StandardInstrumentCommands.GetEncoding(instrument.Language);

        var startResult = ChannelCommands.ResetInstrument(connection, currentLanguage, ShouldCancel);
        if (startResult.WasCanceled)
        {
            HandlePossibleCancelRequest();
        }
        if (!startResult.Value)
        {
            return Task.FromResult(false);
        }

        var indexValue = 0;
        foreach (var line in lines)
        {
            indexValue++;
            var responseSet = ChannelCommands.InitializeProtocol(connection, indexValue, line, currentLanguage, ShouldCancel);
            if (responseSet.WasCanceled)
            {
                HandlePossibleCancelRequest();
            }
            if (!responseSet.Value)
            {
                return Task.FromResult(false);
            }
            ReportProgress(100 * indexValue / lines.Length);
        }
        ReportProgress(100);
        return Task.FromResult(true);
    }

    #endregion
    #region Base overrides

    /// <summary>
    /// Do all the work for this worker, and returns an awaitable task indicating the results.
    /// </summary>
    /// <returns>Awaitable task indicating the results of the operation.</returns>
    protected override Task<bool> DoWork()
    {
        return TransferPvModules();
    }

    #endregion
}
