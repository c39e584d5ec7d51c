namespace Ion.Sdk.Ici.Communication.Ipp
{
    /// <summary>
    /// The tokens of the instrument's IPP replies (TAG:VALUE lines). The first commit names them but does not hold
    /// their spellings; where <see cref="IppUtility"/> spells a reply or tag, that spelling is used.
    /// </summary>
    internal interface IIppToken
    {
        const string Value = "VALUE";
        const string Done = IppUtility.Replies.OPERATION_COMPLETE_DONE_TEXT;
        const string Ser = IppUtility.Replies.OPERATION_COMPLETE_SER_TEXT;
        const string LastSer = "LAST";
        const string ErrPrefix = IppUtility.Replies.ERROR_TEXT;
        const string ErrInvalidDataPrefix = IppUtility.Replies.CR_ERROR_TEXT;
        const string ProgressGraphTag = IppUtility.Tags.PROGRESS_TEXT;
        const string DataTag = IppUtility.Tags.FILE_DATA_TEXT;
        const string PlottedValue = IppUtility.Tags.OUTPUT_FILE_TEXT;
    }

    internal static class IppConstants
    {
        internal static class Tags
        {
            internal const string PropertyInfo = "INFO";
            internal const string ConvertAutotestGroupToXmlResult = IppUtility.Tags.OUTPUT_FILE_TEXT;
            internal const string ConvertXmlToAutotestGroupResult = IppUtility.Tags.OUTPUT_FILE_TEXT;
        }
    }

    /// <summary>
    /// Patterns for the values the instrument reports back after a conversion (the OUTFILE path).
    /// </summary>
    internal static class IppCallbackMessages
    {
        internal static class ReportMessages
        {
            /// <summary>The reported path; its last segment (one trailing '\' ignored) is group 1, as IppUploadAutotestGroupWorker reads it.</summary>
            internal const string TimeLapsePath = @"([^\\]*)\\?";

            internal static string GetMessageRegex(string message) => message + "$";
        }
    }
}
