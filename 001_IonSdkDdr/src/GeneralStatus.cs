namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// General status of a result.
    /// </summary>
    public enum GeneralStatus
    {
        Nothing = 0,
        Pass = 1,
        Fail = 2,
        Cancel = 3,
        Abort = 4,
        Empty = 5,
    }
}
