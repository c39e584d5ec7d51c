/*
 * Downloads the instrument's custom list over IPP and parses it into an IciCustomList. It requires
 * protocol 1.7 or later, checks the license and opens the download/upload menu. It then asks for
 * the file info via GetDataFromFileFile and downloads that file into memory for
 * Channel.CustomList.ParseCustomList. Download progress goes straight to ReportProgress.
 */
using System;
using System.Linq;

using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    class IppDownloadCustomListWorker : IppInstrumentChannelWorkerBase<IciCustomList>
    {
        readonly IppConnection ippConnection;

        public IppDownloadCustomListWorker(IppConnection ippConnection, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
        }

        protected override async System.Threading.Tasks.Task<IciCustomList> DoWork()
        {
            return IppTools.UseIppCommunication(ippConnection, (ippConnection) =>
            {
                VersionInfo protocolVersion = IppTools.GetProtocolVersion(ippConnection, ShouldCancel);
                // A null version makes the comparison null, which is not below zero, so an unknown
                // version passes; a reported 1.6 compares below 1.7 and throws
                // OperationNotSupported.
                if (protocolVersion?.CompareTo(VersionInfo.Parse("1.7")) < 0) throw new OperationNotSupported("Required Ipp Protocol version 1.7 or greater.");

                IppTools.CheckLicense(ippConnection, ShouldCancel, HandlePossibleCancelRequest);
                OpenDownloadUploadMenu(ippConnection);

                IppCommandResult<IppFileInfo> result1 = IppTools.GetDataFromFileFile(ippConnection, ShouldCancel);

                if (result1.WasError) throw new InstrumentChannelCommunicationException($"ERROR {result1.ErrorNumber}");
                if (result1.WasCanceled) HandlePossibleCancelRequest();

                IciCustomList customList = new IciCustomList();
                // A zero-size file skips the download and returns an empty new IciCustomList.
                if (result1.Value.Size > 0)
                {
                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream((int)result1.Value.Size))
                    {
                        IppCommandResult<bool> result2 = IppTools.DownloadFile(ippConnection, result1.Value, ms, ShouldCancel, ReportProgress);
                        if (result2.WasError) throw new InstrumentChannelCommunicationException($"ERROR {result2.ErrorNumber}");
                        if (result2.WasCanceled) HandlePossibleCancelRequest();

                        customList = Channel.CustomList.ParseCustomList(ms.ToArray());
                    }
                }
                return customList;
            });
        }
    }
}
