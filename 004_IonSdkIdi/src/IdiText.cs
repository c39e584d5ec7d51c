namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Messages of the project model.
    /// </summary>
    internal static class IdiText
    {
        public const string MeasurementNotInRegion = "The measurement {0} is not in the region ({1},{2}).";
    }
}
