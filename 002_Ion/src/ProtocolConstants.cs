/// <summary>
/// Protocol constants.
/// </summary>
internal class ProtocolConstants
{
    /// <summary>
    /// Codes.
    /// </summary>
    public static class Codes
    {
        /// <summary>
        /// "3295"
        /// </summary>
        public const string Code = "3295";
    }

    /// <summary>
    /// Resource keys.
    /// </summary>
    public static class ResourceKeys
    {
        /// <summary>
        /// "results"
        /// </summary>
        public const string Results = "results";

        /// <summary>
        /// "instrumentData"
        /// </summary>
        public const string InstrumentData = "instrumentData";

        /// <summary>
        /// "names"
        /// </summary>
        public const string Names = "names";
    }
}
