using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;

/// <summary>
/// Selects the translator definition of a measurement record by its function and sub-function ids.
/// </summary>
internal class FunctionFilter
{
    public int FunctionId { get; set; }
    public int SubFunctionId { get; set; }

    public bool MatchesFunctionIds(TranslatorDefinedObject definedObject)
    {
        return definedObject.FunctionIds.Contains(FunctionId) && definedObject.SubFunctionIds.Contains(SubFunctionId);
    }
}
