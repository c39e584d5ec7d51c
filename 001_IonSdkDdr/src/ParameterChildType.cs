/*
 * Kinds of parameter child; Null is 0, so default and unset enum fields read as Null.
 */
namespace Ion.Sdk.Ddr
{
    public enum ParameterChildType
    {
        Null = 0,
        DataBaseParameter = 1,
        WizardParameter = 2,
        MeasurementParameter = 3,
        FuseType = 4,
        Measurement = 5,
        MeasurementResultHolder = 6,
        DataBaseAttributes = 7
    }
}
