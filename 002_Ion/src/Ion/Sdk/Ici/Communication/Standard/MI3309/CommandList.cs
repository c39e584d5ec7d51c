namespace Ion.Sdk.Ici.Communication.Standard.MI3309
{
    /// <summary>
    /// Texts at the end of the instrument's auto-test reply that the read filter in Mi3309Utility looks for.
    /// </summary>
    internal static class CommandList
    {
        public const string RDAUT = "RDAUT";
        public const string DG = "DG";
    }
}
