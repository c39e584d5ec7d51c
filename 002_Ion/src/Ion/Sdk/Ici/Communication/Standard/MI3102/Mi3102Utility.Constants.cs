/*
 * Constants for the MI3102: its model number text and the names "results", "names" and
 * "instrumentData" for stored data. Mi3102Utility is a partial class whose command builders sit in
 * another part.
 */
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Data;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102
{
#pragma warning disable 1591
    internal static partial class Mi3102Utility
    {
        public static class Information
        {
            public const string MiNumberText = "3102";
        }

        public static class Defaults
        {

            public const string StoredMeasurementResultsNameText = "results";
            public const string StoredMeasurementNamesNameText = "names";

            public const string StoredInstrumentData = "instrumentData";

        }
    }
#pragma warning restore 1591
}
