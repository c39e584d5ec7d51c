/*
 * Named unit prefix with a double Factor and a coded value string.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("UnitPrefixInfo: Id = {Id}; Name = {Name}")]
    public class UnitPrefixInfo : Model, ILargeModelToDict
    {
        public double Factor { get; set; }

        public string CodedValue { get; set; }
    }
}
