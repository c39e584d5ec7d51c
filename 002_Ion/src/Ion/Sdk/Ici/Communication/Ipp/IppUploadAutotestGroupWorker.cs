using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

namespace Ion.Sdk.Ici.Communication.Ipp
{
    internal class IppUploadAutotestGroupWorker : IppInstrumentChannelWorkerBase<string>
    {
        private IppConnection ippConnection;
        /// <summary>
        /// Each constructor sets only one of these two fields; DoWork fills autosequenceGroup from
        /// idiGroup when it is still null.
        /// </summary>
        private IciAutoSequenceGroup autosequenceGroup;
        private AutoSequenceGroup idiGroup;

        /// <summary>
        /// Byte counts for progress. The loop sets totalSize before any upload, sets newSize before
        /// each file and adds newSize to currentSize after that file's upload returns.
        /// </summary>
        private long totalSize;
        private long currentSize;
        private long newSize;

        /// <summary>
        /// Maps one file's percentage onto 0–50 of the whole bar. With totalSize 1000, currentSize
        /// 300, newSize 200 and percentage 50: 50*200/100 = 100, plus 300 is 400, times 100 over
        /// 1000 is 40, halved to 20.
        /// </summary>
        private void ReportProgress1(int percentage)
        {
            // Report progress as an aggregated value.
            this.ReportProgress((int)((100L * ((percentage * this.newSize / 100L) + this.currentSize)) / this.totalSize) / 2);
        }

        /// <summary>
        /// Maps conversion progress onto 50–100; integer division truncates, so 41 gives 50 + 20 =
        /// 70.
        /// </summary>
        private void ReportProgress2(int percentage)
        {
            // 50% + 50% of the processed percentage.
            this.ReportProgress(50 + (percentage / 2));
        }

        /// <summary>
        /// Returns the converted group's folder name, or null when conversion fails with error 12;
        /// any other upload or conversion error throws InstrumentChannelCommunicationException.
        /// </summary>
        private string UploadProject(IciAutoSequenceGroup autosequenceGroup)
        {
            return IppTools.UseIppCommunication(
                this.ippConnection,
                ippConnection =>
                {
                    IppTools.CheckLicense(ippConnection, this.ShouldCancel, this.HandlePossibleCancelRequest);
                    this.OpenDownloadUploadMenu(ippConnection);
                    // Get InstrumentInfo data
                    var instrumentInfoResult = IppTools.GetInstrumentInfo(ippConnection, this.ShouldCancel, null);
                    if (instrumentInfoResult.WasCanceled)
                    {
                        this.HandlePossibleCancelRequest();
                    }

                    var instrumentInfo = instrumentInfoResult.Value;
                    // Check if instrument supports autotests.
                    var profileCode = instrumentInfo.GetProperty(InstrumentInfo.KnownIds.ProfileCode)?.Value
                        ?? throw new NullReferenceException("Missing profile code.");
                    // The profile code must match a known instrument variant, whose region list is
                    // then used to validate the group's master and child regions.
                    var instrumentInfoVariant = Ddr.DataDisplayInfos.InstrumentVariantInfoList
                        .FirstOrDefault(item => item.Code == profileCode)
                        ?? throw new UnsupportedInstrumentException(profileCode);

                    // Check if instrument supports given regions.
                    if (!instrumentInfoVariant.SimpleRegionInfoList.Exists(c => c.Id == autosequenceGroup.MasterRegionId))
                        throw new UnsupportedRegionException(autosequenceGroup.MasterRegionId, autosequenceGroup.ChildRegionId);
                    var masterRegionInfo = instrumentInfoVariant.SimpleRegionInfoList.First(c => c.Id == autosequenceGroup.MasterRegionId);
                    // All is true on an empty sequence, so a master region with no child regions
                    // rejects every group.
                    if (masterRegionInfo.GetChildRegions().All(id => id != autosequenceGroup.ChildRegionId))
                        throw new UnsupportedRegionException(autosequenceGroup.MasterRegionId, autosequenceGroup.ChildRegionId);

                    // Delete old project with the same name.
                    var deleteResult = IppTools.DeleteDirectoryAll(
                        ippConnection,
                        IppUtility.Paths.IMPORT_PROJECT_PATH,
                        this.ShouldCancel,
                        null);
                    // The delete above targets the import folder itself rather than a subfolder
                    // named after the group; if HandlePossibleCancelRequest returns, the upload
                    // carries on.
                    if (deleteResult.WasCanceled)
                    {
                        this.HandlePossibleCancelRequest();
                    }
                    // Get only editable files that will be uploaded.
                    var editableResources = AtmpxTranslator
                        .Decompile(autosequenceGroup);
                    // Summed before the first upload so ReportProgress1 has its divisor from the
                    // first callback.
                    this.totalSize = editableResources.Sum(r => r.Length);

                    this.currentSize = 0;
                    // Upload each file.
                    foreach (var resource in editableResources)
                    {
                        // Each resource is read fully into memory, and its stream is disposed once
                        // that file's upload is done.
                        using (var stream = new MemoryStream(resource.Read()))
                        {
                            // Must be set before UploadFile starts reporting, since
                            // ReportProgress1 reads it.
                            this.newSize = resource.Length;

                            // Upload file.
                            var path = Path.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH, autosequenceGroup.Name, resource.RelativePath, resource.Name);
                            // Files go to import folder / group name / relative path / file name,
                            // so the conversion below finds the whole group under one folder.
                            var uploadResult = IppTools.UploadFile(
                                ippConnection,
                                stream,
                                path,
                                this.ShouldCancel,
                                this.ReportProgress1);

                            // An upload error aborts the whole group; no further files are sent.
                            if (uploadResult.WasError)
                            {
                                throw new InstrumentChannelCommunicationException();
                            }

                            if (uploadResult.WasCanceled)
                            {
                                this.HandlePossibleCancelRequest();
                            }

                            // Calculate new currentSize;
                            this.currentSize += this.newSize;
                        }
                    }

                    // Convert atmpx to atmpb.
                    var atmpxPath = Path.Combine(IppUtility.Paths.IMPORT_PROJECT_PATH, autosequenceGroup.Name);
                    var convertResult = IppTools.ConvertXmlToAutotestGroup(
                        ippConnection,
                        atmpxPath,
                        autosequenceGroup.Name,
                        false,
                        this.ShouldCancel,
                        this.ReportProgress2);

                    // Called only after the error checks below, so 100% is reported only on the
                    // path that returns a name.
                    Func<string> getPath = () =>
                    {
                        var uploadedAutoSequenceGroupPath = string.Empty;
                        // Takes the last backslash-separated segment, ignoring one trailing
                        // backslash: Import\Tests\Group1\ gives Group1. A null value is matched as
                        // an empty string and yields an empty name.
                        var match = Regex.Match(convertResult.Value ?? string.Empty, @"([^\\]*)\\?$");
                        if (match.Success)
                        {
                            uploadedAutoSequenceGroupPath = match.Groups[1].Value;
                        }

                        this.ReportProgress(100);

                        return uploadedAutoSequenceGroupPath;
                    };

                    if (convertResult.WasError)
                    {
                        // Error 12 ends the upload with a null result instead of an exception, and
                        // no 100% progress is reported.
                        if (convertResult.ErrorNumber == 12)
                        {
                            // Project already exists in the import folder.
                            return null;
                        }

                        throw new InstrumentChannelCommunicationException();
                    }

                    if (convertResult.WasCanceled)
                    {
                        this.HandlePossibleCancelRequest();
                    }

                    return getPath();
                });
        }

        protected override async System.Threading.Tasks.Task<string> DoWork()
        {
            // The conversion from the source group happens here rather than in the constructor,
            // and the converted group is kept for later calls.
            this.autosequenceGroup ??= this.idiGroup.ToObject();
            return this.UploadProject(this.autosequenceGroup);
        }


        /// <summary>
        /// Rejects a null group with ArgumentNullException; the connection is stored as given.
        /// </summary>
        public IppUploadAutotestGroupWorker(IppConnection ippConnection, IciAutoSequenceGroup autosequenceGroup, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            _ = autosequenceGroup ?? throw new ArgumentNullException(nameof(autosequenceGroup), $"{nameof(IppUploadAutotestGroupWorker)}: Value ({nameof(autosequenceGroup)}) not provided.");
            this.autosequenceGroup = autosequenceGroup;
        }
        public IppUploadAutotestGroupWorker(IppConnection ippConnection, AutoSequenceGroup autosequenceGroup, InstrumentChannel instrumentChannel)
            : base(instrumentChannel)
        {
            this.ippConnection = ippConnection;
            _ = autosequenceGroup ?? throw new ArgumentNullException(nameof(autosequenceGroup), $"{nameof(IppUploadAutotestGroupWorker)}: Value ({nameof(autosequenceGroup)}) not provided.");
            this.idiGroup = autosequenceGroup;
        }

    }
}
