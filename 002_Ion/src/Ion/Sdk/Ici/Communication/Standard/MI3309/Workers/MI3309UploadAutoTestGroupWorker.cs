/*
 * Uploads a group of autotests to the instrument over one IPP session. It clears the instrument's
 * autotest memory first, then encodes the autotests and sends them one at a time in order,
 * reporting progress after each. Every instrument call gets ShouldCancel, and a canceled result is
 * passed to HandlePossibleCancelRequest.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ici.Data.InstrumentSpecific.Delta;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Workers
{
    class MI3309UploadAutoTestGroupWorker : InstrumentChannelWorkerBase<bool>
    {
        readonly IppConnection ippConnection;
        readonly List<DeltaAutoTest> deltaAutoTests;

        Task<bool> UploadAutoTestGroup()
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var clearAutoTestMemoryOrCancelResult = Mi3309Tools.ClearAutoTestMemory(ippConnection, ShouldCancel);
                if (clearAutoTestMemoryOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                var autoTestEncoder = new MI3309AutoTestEncoder(deltaAutoTests);

                var encodedMi3309AutoTests = autoTestEncoder.Encode();

                int totalNumberOfAutoTests = encodedMi3309AutoTests.Count;
                int uploadedAutoTests = 1;
                foreach (var measurementStringsForAutoTest in encodedMi3309AutoTests)
                {
                    var uploadAutoTestOrCancelResult = Mi3309Tools.UploadAutoTest(ippConnection, measurementStringsForAutoTest, Encoding.UTF8, ShouldCancel);
                    if (uploadAutoTestOrCancelResult.WasCanceled) HandlePossibleCancelRequest();

                    // uploadedAutoTests starts at 1, so with 4 autotests progress goes 25, 50, 75,
                    // 100. An empty list skips the loop, so this division never runs with a zero
                    // count.
                    ReportProgress(100 * uploadedAutoTests / totalNumberOfAutoTests);

                    uploadedAutoTests++;

                    // Waits 100 ms between autotests and blocks the current thread while it waits.
                    System.Threading.Thread.Sleep(100);
                }

                // Reports 100 even when there were no autotests to send.
                ReportProgress(100);

                return Task.FromResult(true);
            });
        }

        public MI3309UploadAutoTestGroupWorker(IppConnection ippConnection, List<DeltaAutoTest> autoTests, InstrumentChannel instrumentChannel) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.deltaAutoTests = autoTests;
        }

        protected override Task<bool> DoWork() => UploadAutoTestGroup();
    }
}
