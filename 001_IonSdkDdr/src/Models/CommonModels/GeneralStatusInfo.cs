/*
 * Named general status whose GenStatus holds an integer alongside Model's Id and Name.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("GeneralStatusInfo: Id = {Id}; Name = {Name}")]
    public class GeneralStatusInfo : Model
    {
        public int GenStatus { get; set; }
    }
}
