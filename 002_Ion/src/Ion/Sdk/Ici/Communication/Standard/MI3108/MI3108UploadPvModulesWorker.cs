using Ion.Sdk.Ddr;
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
    internal class MI3108UploadPvModulesWorker
            : InstrumentChannelWorkerBase<bool>
    {
        private readonly IppConnection ippConnection;

        private IEnumerable<IciPvModule> pvModules;

        private bool UploadPvModules()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var translator = new Mi3108MainProjectTranslator();

                var resources = translator.DecompilePvModules(pvModules);

                var pvModulesResources = resources.FirstOrDefault(c => c.Name == "pvmodules");
                var completeFile = Encoding.UTF8.GetString(pvModulesResources.Read());
                // RemoveEmptyEntries drops the empty piece after the final \r\n and any blank
                // lines, so numbering counts only real module lines.
                var wholeLines = completeFile.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

                var getInstrumentInfoCommandResult = Mi3102Tools.GetInstrumentInfo(ippConnection, () => ShouldCancel());
                if (getInstrumentInfoCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                var instrument = InstrumentFactory.ParseFromMwhValues(getInstrumentInfoCommandResult.Value.ToList());
                var encoding = Mi3102Tools.GetEncodingByLanguage(instrument.Language);

                // Clearing comes before the first SendPVModule; a false result stops the upload
                // before any module is sent.
                var clearPvModuleslCommandResult = MI3108Tools.ClearPVModules(ippConnection, encoding, () => { return ShouldCancel(); });
                if (clearPvModuleslCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }
                if (!clearPvModuleslCommandResult.Value)
                {
                    return false;
                }

                var totalLines = wholeLines.Length;
                var lineCounter = 0;
                foreach (var wholeLine in wholeLines)
                {
                    lineCounter++;

                    // lineCounter is incremented first, so modules are numbered from 1 in the
                    // order of the split text.
                    var sendPvModuleCommandResult = MI3108Tools.SendPVModule(ippConnection, lineCounter, wholeLine, encoding, () => { return ShouldCancel(); });
                    if (sendPvModuleCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }

                    if (!sendPvModuleCommandResult.Value)
                    {
                        return false;
                    }

                    // With 4 lines, progress goes 25, 50, 75, 100. An empty list skips the loop,
                    // so a totalLines of 0 is never used as a divisor.
                    ReportProgress(100 * lineCounter / totalLines);
                }

                ReportProgress(100);
                return true;
            });
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return UploadPvModules();
        }

        public MI3108UploadPvModulesWorker(
            IppConnection ippConnection,
            InstrumentChannel instrumentChannel,
            IEnumerable<IciPvModule> pvModules
        ) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.pvModules = pvModules;
        }
    }
}
