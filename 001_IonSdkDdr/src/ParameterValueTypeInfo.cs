using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Ion.Sdk.Ddr.Models.CommonModels.ParameterValueTypeInfo"/>
    /// </summary>
    [DebuggerDisplay("ParameterValueTypeInfo: Id = {Id}; Name = {Name}")]
    public class ParameterValueTypeInfo : BaseWrapper<Models.CommonModels.ParameterValueTypeInfo>, IParameterValueTypeInfo
    {
    }
}
