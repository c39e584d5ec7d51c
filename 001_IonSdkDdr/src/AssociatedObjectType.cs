namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Type of an object associated with a value.
    /// </summary>
    public enum AssociatedObjectType
    {
        Unknown = 0,
        MeasurementParameter = 1,
        MeasurementResult = 2,
        MeasurementResultLimit = 3,
    }
}
