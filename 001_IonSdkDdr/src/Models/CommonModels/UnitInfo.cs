/*
 * Named unit that carries two strings, a coded value and a display value.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("UnitInfo: Id = {Id}; Name = {Name}")]
    public class UnitInfo : Model, ILargeModelToDict
    {
        public string CodedValue { get; set; }

        public string DisplayValue { get; set; }
    }
}
