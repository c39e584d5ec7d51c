/*
 * Distinguishes measurement tests from inspection tests for the base translator.
 */
namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal enum TestType
    {
        Measurement,
        Inspection
    }
}
