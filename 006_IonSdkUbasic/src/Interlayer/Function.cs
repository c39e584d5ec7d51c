namespace Ion.Sdk.Interlayer
{
    /// <summary>
    /// Names of the interlayer functions and of their parameters, as scripts use them.
    /// </summary>
    internal static class Function
    {
        internal static class Name
        {
            public const string CalculateSumIdentifier = "CalculateSum";
            public const string Entry1 = "entry1";
            public const string Entry2 = "entry2";
            public const string Result = "result";
        }
    }
}
