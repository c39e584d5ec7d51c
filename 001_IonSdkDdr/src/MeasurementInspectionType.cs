/*
 * Two inspection kinds; VisualTest is 0, so it is the enum's default value.
 */
namespace Ion.Sdk.Ddr
{
    public enum MeasurementInspectionType
    {
        VisualTest = 0 ,
        FunctionalTest = 1
    }
}
