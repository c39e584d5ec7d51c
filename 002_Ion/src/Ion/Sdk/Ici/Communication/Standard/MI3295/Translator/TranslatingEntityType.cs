/*
 * Entity kinds the translator handles, numbered from 1: Result is 1 and GeneralStatus is 7.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3295.Translator
{
    internal enum TranslatingEntityType
    {
        Result = 1,
        Limit,
        MeasParameter,
        StructParameter,
        Status,
        SubResult,
        GeneralStatus,
    }
}
