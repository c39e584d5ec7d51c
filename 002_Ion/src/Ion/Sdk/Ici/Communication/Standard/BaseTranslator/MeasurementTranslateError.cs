/*
 * Holds one translation error as an ErrorType plus optional description text; the constructors let
 * callers set neither, the type alone, or both.
 */
namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    public class MeasurementTranslateError
    {
        public ErrorType ErrorType { get; set; }
        public string Description { get; set; }
        public MeasurementTranslateError() { }
        public MeasurementTranslateError(ErrorType type)
        {
            ErrorType = type;
        }
        public MeasurementTranslateError(ErrorType type, string error)
        {
            Description = error;
            ErrorType = type;
        }
    }
}
