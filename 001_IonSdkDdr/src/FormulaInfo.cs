namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.CommonModels.FormulaInfo"/>: a uBASIC script of a measurement or parameter.
    /// </summary>
    public class FormulaInfo : BaseWrapper<Models.CommonModels.FormulaInfo>, IFormulaInfo
    {
        public string Script => BaseModel.Script;
    }
}
