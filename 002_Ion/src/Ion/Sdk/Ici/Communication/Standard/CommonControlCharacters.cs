namespace Ion.Sdk.Ici.Communication.Standard
{
    /// <summary>
    /// Control characters of the textual (MWH) instrument data.
    /// </summary>
    internal static class CommonControlCharacters
    {
        /// <summary>
        /// Ends every line the instrument stores or receives.
        /// </summary>
        public const string CarriageReturn = "\r";
    }
}
