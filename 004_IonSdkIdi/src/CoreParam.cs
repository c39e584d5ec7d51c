namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Ids of the parameters every measurement carries.
    /// </summary>
    internal static class CoreParam
    {
        /// <summary>
        /// The date and time the measurement was taken.
        /// </summary>
        public const int EntryDate = 1;
    }
}
