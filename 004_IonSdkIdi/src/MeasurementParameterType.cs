namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Ids of measurement parameters that the model reads by meaning.
    /// </summary>
    internal static class MeasurementParameterType
    {
        public const int FuseType = FuseBase.ParameterId.FuseType;
    }
}
