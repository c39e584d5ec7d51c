using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3108.Translator;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using System;
using System.Linq;
using System.Text;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108
{
    internal class Mi3108UploadProjectWorker
            : InstrumentChannelWorkerBase<bool>
    {
        private IppConnection ippConnection;

        private IciProject project;
        private Workspace workspace;

        private bool UploadProject(IciProject project)
        {
            return IppTools.UseIppCommunication(ippConnection, ippConnection =>
            {
                var translator = new Mi3108MainProjectTranslator();
                // The caller's project is changed in place: whatever instruments it held are
                // replaced by the single instrument read from the device.
                project.Instruments.Clear();
                var instrumentInfoCommandResult = Mi3102Tools.GetInstrumentInfo(ippConnection, () => { return ShouldCancel(); });
                if (instrumentInfoCommandResult.WasCanceled) { HandlePossibleCancelRequest(); }
                var instrument = InstrumentFactory.ParseFromMwhValues(instrumentInfoCommandResult.Value.ToList());

                project.Instruments.Add(instrument);

                var encoding = Mi3102Tools.GetEncodingByLanguage(instrument.Language);
                // Single throws if no variant, or more than one, has the instrument's profile
                // code; only the first region entry is used for the mask.
                var instrumentProfileInfos = DataDisplayInfos.InstrumentVariantInfoList
                    .Single(c => c.Code == instrument.ProfileCode)
                    .SimpleRegionInfoList[0];
                var regionMask = new RegionChildMask(
                    instrumentProfileInfos.Id,
                    instrumentProfileInfos.ChildMask
                );

                var instrumentSpecificResources = translator.Decompile(project, regionMask);
                var resources = project.Resources.ToList();
                resources.AddRange(instrumentSpecificResources);

                var clearInternalResult = Mi3102Tools.ClearInternalMemory(ippConnection, () => { return ShouldCancel(); });
                if (clearInternalResult.WasCanceled) { HandlePossibleCancelRequest(); }

                ReportProgress(0);

                // Lines are counted the same way they are split below, empty pieces included, so
                // the counter and the total cover the same pieces. Each resource's Read is called
                // twice, once here and once to send.
                var totalNumberOfLines = 0;
                foreach (var resource in resources)
                {
                    totalNumberOfLines += Encoding.UTF8.GetString(resource.Read()).Split('\r').Length;
                }

                var numberOfLinesProcessed = 0;
                MI3108Tools.EnableFastMode(ippConnection, true, encoding, () => { return ShouldCancel(); });
                foreach (var resource in resources)
                {
                    var splittedFile = Encoding.UTF8.GetString(resource.Read()).Split('\r');
                    foreach (var line in splittedFile)
                    {
                        // The counter rises before empty pieces are skipped, keeping it in step
                        // with totalNumberOfLines.
                        numberOfLinesProcessed++;
                        if (string.IsNullOrEmpty(line))
                        {
                            continue;
                        }

                        // The text after the last ';' is replaced with 00, so "A;B;7F" becomes
                        // "A;B;00". A line without ';' makes LastIndexOf return -1, and Remove
                        // then throws.
                        var lineToUpload = line.Remove(line.LastIndexOf(';')) + ";00";

                        var commandResult = MI3108Tools.UploadStructure(
                            ippConnection,
                            lineToUpload,
                            encoding,
                            () => { return ShouldCancel(); });

                        ReportProgress(100 * numberOfLinesProcessed / totalNumberOfLines);

                        // Fast mode is switched off before the cancel is handled and before the
                        // failure is thrown, so the instrument is not left in fast mode on these
                        // paths.
                        if (commandResult.WasCanceled)
                        {
                            MI3108Tools.EnableFastMode(ippConnection, false, encoding, () => { return ShouldCancel(); });
                            HandlePossibleCancelRequest();
                        }

                        if (!commandResult.Value)
                        {
                            MI3108Tools.EnableFastMode(ippConnection, false, encoding, () => { return ShouldCancel(); });
                            throw new InstrumentChannelCommunicationException();
                        }
                    }
                }

                MI3108Tools.EnableFastMode(ippConnection, false, encoding, () => { return ShouldCancel(); });
                ReportProgress(100);
                return true;
            });
        }

        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            // Only the Workspace constructor leaves project null; in that case the workspace is
            // converted to an IciProject on first run.
            if (project == null)
                project = workspace.ToObject<IciProject>();

            return UploadProject(project);
        }

        public Mi3108UploadProjectWorker(
            IppConnection ippConnection,
            IciProject project,
            InstrumentChannel instrumentChannel
        ) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            // Each constructor requires its own source and throws ArgumentNullException when it is
            // null.
            this.project = project ?? throw new ArgumentNullException(nameof(project), $"{nameof(Mi3108UploadProjectWorker)}: Value ({nameof(project)}) not provided.");
        }

        public Mi3108UploadProjectWorker(
            IppConnection ippConnection,
            Workspace workspace,
            InstrumentChannel instrumentChannel
        ) : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            this.workspace = workspace ?? throw new ArgumentNullException(nameof(workspace), $"{nameof(Mi3108UploadProjectWorker)}: Value ({nameof(workspace)}) not provided.");
        }
    }
}
