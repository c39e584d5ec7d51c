/*
 * Serializes a custom list and uploads it over an IPP connection to the file path the instrument
 * reports, returning true on success. DoWork works inside IppTools.UseIppCommunication. In order,
 * it requires IPP protocol 1.7 or newer, checks the license, opens the download/upload menu, reads
 * the target file's path and size, deletes that file when its size is above zero, and uploads the
 * serialized list. Upload progress is passed straight to ReportProgress.
 */
using System;
using System.IO;
using Ion.Sdk.Ici.Data.CustomList;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppUploadCustomListWorker : IppInstrumentChannelWorkerBase<bool>
    {
        private readonly IciCustomList customList;
        private readonly IppConnection ippConnection;


        public IppUploadCustomListWorker(IciCustomList customList, IppConnection ippConnection, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.customList = customList;
            this.ippConnection = ippConnection;
        }


        /// <summary>
        /// Converts the list with ToObject at construction, whereas the other constructor stores it
        /// as given.
        /// </summary>
        public IppUploadCustomListWorker(CustomList customList, IppConnection ippConnection, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.customList = customList.ToObject();
            this.ippConnection = ippConnection;
        }


        protected override async System.Threading.Tasks.Task<bool> DoWork()
        {
            return IppTools.UseIppCommunication(
                this.ippConnection,
                ippConnection =>
                {
                    var protocolVersion = IppTools.GetProtocolVersion(ippConnection, this.ShouldCancel);
                    // A null protocol version makes the lifted comparison false, so the check
                    // passes; version 1.6 compares below 1.7 and throws.
                    if (protocolVersion?.CompareTo(VersionInfo.Parse("1.7")) < 0)
                        throw new OperationNotSupported("Required Ipp Protocol version 1.7 or greater.");
                    IppTools.CheckLicense(ippConnection, this.ShouldCancel, this.HandlePossibleCancelRequest);
                    this.OpenDownloadUploadMenu(ippConnection);

                    // Get file header which has file path and file size.
                    var fileInfoResult = IppTools.GetDataFromFileFile(ippConnection, this.ShouldCancel);
                    // The instrument's error number is carried in the exception message.
                    if (fileInfoResult.WasError)
                        throw new InstrumentChannelCommunicationException($"ERROR {fileInfoResult.ErrorNumber}");
                    if (fileInfoResult.WasCanceled)
                        this.HandlePossibleCancelRequest();

                    // Delete old file only if size is not zero.
                    if (fileInfoResult.Value.Size > 0)
                    {
                        // The result of this delete is not inspected; the upload below writes to
                        // the same path either way.
                        IppTools.DeleteFile(
                            ippConnection,
                            fileInfoResult.Value.FullPath,
                            this.ShouldCancel,
                            null);
                    }

                    // Upload new file.
                    using (var stream = new MemoryStream())
                    {
                        // The async writer is waited on synchronously because the enclosing lambda
                        // returns a plain bool.
                        Channel.CustomList.WriteToStreamAsync(this.customList, stream).GetAwaiter().GetResult();
                        // Rewinds after writing so UploadFile reads the list from its first byte
                        // instead of from the stream's end.
                        stream.Position = 0;

                        var uploadResult = IppTools.UploadFile(
                            ippConnection,
                            stream,
                            fileInfoResult.Value.FullPath,
                            this.ShouldCancel,
                            this.ReportProgress);

                        if (uploadResult.WasError)
                        {
                            throw new InstrumentChannelCommunicationException();
                        }

                        if (uploadResult.WasCanceled)
                        {
                            this.HandlePossibleCancelRequest();
                        }
                    }

                    return true;
                });
        }
    }
}
