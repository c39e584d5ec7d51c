/*
 * Runs as a channel worker that downloads the whole auto-test group inside one IPP communication
 * session. It first reads the instrument info, then fetches auto-test positions 1 to 50 in order
 * and collects every reply line. The collected lines go to MI3309AutoTestDecoder, and the result
 * is returned together with the instrument info lines. Progress is reported after each position,
 * and ShouldCancel is passed to every call.
 */
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ici.Data.InstrumentSpecific.Delta;
using Ion.Sdk.Ipp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Workers
{
    class Mi3309DownloadAutoTestGroupWorker : InstrumentChannelWorkerBase<Tuple<List<string>, List<DeltaAutoTest>>>
    {
        private IppConnection ippConnection;

        private Task<Tuple<List<string>, List<DeltaAutoTest>>> DownloadAutoTestGroup()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var instrumentInfo = Mi3309Tools.GetInstrumentInfo(ippConnection, ShouldCancel);
                if (instrumentInfo.WasCanceled)
                {
                    HandlePossibleCancelRequest();
                }

                // Positions run from 1 to 50 inclusive. Progress uses integer division, so
                // position 25 reports 100*25/50 = 50 and position 50 reports 100.
                var reachableStepCount = 50;
                var lines = new List<string>(reachableStepCount);

                for (int autoTestNumber = 1; autoTestNumber <= reachableStepCount; autoTestNumber++)
                {
                    var result = Mi3309Tools.GetAutoTest(ippConnection, autoTestNumber, ShouldCancel);
                    if (result.WasCanceled) HandlePossibleCancelRequest();
                    // Lines from all positions are appended in position order, so the decoder
                    // receives one continuous sequence.
                    lines.AddRange(result.Value);
                    ReportProgress((100 * autoTestNumber) / reachableStepCount);
                }

                // This repeats the value already reported after the last position.
                ReportProgress(100);

                var decoder = new MI3309AutoTestDecoder(lines);
                var autoTestGroup = decoder.Decode();
                var value = Task.FromResult(new Tuple<List<string>, List<DeltaAutoTest>>(instrumentInfo.Value.ToList(), autoTestGroup));
                return value;
            });
        }

        public Mi3309DownloadAutoTestGroupWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }
        protected override Task<Tuple<List<string>, List<DeltaAutoTest>>> DoWork()
        {
            return DownloadAutoTestGroup();
        }
    }

}
