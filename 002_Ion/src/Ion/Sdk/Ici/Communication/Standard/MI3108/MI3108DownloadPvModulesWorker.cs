/*
 * Reads the PV module list stored on an MI3108 instrument and returns it as IciPvModule objects.
 * DownloadPvModules gets the instrument info to choose an encoding, asks how many modules exist,
 * then fetches each one by 1-based index. MI3108Tools.GetPVModule rejects any line that fails the
 * CRC check. The lines are packed into a pvmodules buffer, one module per \r\n-terminated line,
 * alongside an instrumentData buffer. Mi3108MainProjectTranslator.CompilePvModules turns these
 * buffers into modules.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3108.Translator;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ipp;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108
{
    internal class MI3108DownloadPvModulesWorker
        : InstrumentChannelWorkerBase<IEnumerable<IciPvModule>>
    {
        private readonly IppConnection ippConnection;

        private IEnumerable<IciPvModule> DownloadPvModules()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var instrumentInfoCommandResult = Mi3102Tools.GetInstrumentInfo(ippConnection, () => ShouldCancel());
                if (instrumentInfoCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                var instrument = InstrumentFactory.ParseFromMwhValues(instrumentInfoCommandResult.Value.ToList());
                var encoding = Mi3102Tools.GetEncodingByLanguage(instrument.Language);

                var getNumberOfPvModulesCommandResult = MI3108Tools.GetNumberOfPVModules(ippConnection, encoding, () => { return ShouldCancel(); });
                if (getNumberOfPvModulesCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                var numberOfPvModules = getNumberOfPvModulesCommandResult.Value;

                // Each module line is followed by \r\n, the same separator the upload worker
                // splits pvmodules text on.
                var pvModuleBuilder = new StringBuilder();
                for (int i = 1; i <= numberOfPvModules; i++)
                {
                    var getPvModuleCommandResult = MI3108Tools.GetPVModule(ippConnection, i, encoding, () => { return ShouldCancel(); });
                    if (getPvModuleCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                    pvModuleBuilder.Append(getPvModuleCommandResult.Value);
                    pvModuleBuilder.Append("\r\n");

                    // With 4 modules, progress goes 25, 50, 75, 100. When the count is 0, the loop
                    // never runs and no division by zero occurs.
                    ReportProgress(100 * i / numberOfPvModules);
                }

                var resources = new List<IciProjectResource>(1)
                {
                    new IciProjectResource.Buffer("pvmodules", "", Encoding.UTF8.GetBytes(pvModuleBuilder.ToString())),
                    new IciProjectResource.Buffer("instrumentData", "", Encoding.UTF8.GetBytes(string.Join("\r", instrumentInfoCommandResult.Value)))
                };

                var translator = new Mi3108MainProjectTranslator();

                IEnumerable<IciPvModule> pvModules = translator.CompilePvModules(resources);

                ReportProgress(100);
                return pvModules;
            });
        }

        /// <summary>
        /// DoWork has no await, so the download runs synchronously on the calling thread before the
        /// task is returned.
        /// </summary>
        protected override async System.Threading.Tasks.Task<IEnumerable<IciPvModule>> DoWork()
        {
            return DownloadPvModules();
        }

        public MI3108DownloadPvModulesWorker(
            IppConnection ippConnection,
            InstrumentChannel instrumentChannel
        ) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
    }
}
