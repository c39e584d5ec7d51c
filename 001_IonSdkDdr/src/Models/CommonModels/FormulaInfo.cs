/*
 * Named formula that holds its script text and an obsolete flag on top of Model's Id.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("FormulaInfo: Id = {Id}; Name = {Name}")]
    public class FormulaInfo : Model, ILargeModelToDict
    {
        public bool IsObsolete { get; set; }

        public string Script { get; set; }
    }
}
