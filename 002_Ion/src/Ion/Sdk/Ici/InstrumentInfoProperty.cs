namespace Ion.Sdk.Ici
{
    /// <summary>
    /// Instrument-info properties named by the transfer workers.
    /// </summary>
    internal static class InstrumentInfoProperty
    {
        /// <summary>
        /// The instrument's BIN format version (the upload reads it as the memory level system version).
        /// </summary>
        public static readonly int BINFORMAT = InstrumentInfo.KnownIds.MemoryLevelSystemVersion;
    }
}
