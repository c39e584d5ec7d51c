namespace Ion.Sdk.Ici.Communication.Standard.MI3309
{
    /// <summary>
    /// Texts that open the instrument's reply when an auto-test read runs past the last stored auto-test.
    /// </summary>
    internal static class CommandList
    {
        public const string RDAUT = "RDAUT";
        public const string DG = "DG";
    }
}
