/*
 * Named parameter value type that adds nothing beyond Model's Id and Name.
 */
namespace Ion.Sdk.Ddr.Models.CommonModels
{
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    [DebuggerDisplay("ParameterValueTypeInfo: Id = {Id}; Name = {Name}")]
    public class ParameterValueTypeInfo : Model, ILargeModelToDict
    {
    }
}
