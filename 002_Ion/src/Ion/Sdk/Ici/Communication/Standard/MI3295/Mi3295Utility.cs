namespace Ion.Sdk.Ici.Communication.Standard.MI3295
{
    /// <summary>
    /// Defines utility helper methods for the MI3295
    /// </summary>
    internal class Mi3295Utility
    {

        /// <summary>
        /// Defines MI3295 instrument info
        /// </summary>
        public static class Information
        {
            /// <summary>
            /// The model number text for this instrument.
            /// </summary>
            public const string MiNumberText = "3295";
        }

        /// <summary>
        /// Defines MI3295 defaults
        /// </summary>
        public static class Defaults
        {
            /// <summary>
            /// Resource names are shared with the download worker's project buffers.
            /// </summary>
            public const string StoredMeasurementResultsNameText = "results";
            public const string StoredInstrumentData = "instrumentData";
            public const string StoredMeasurementNamesNameText = "names";

        }
    }
}
