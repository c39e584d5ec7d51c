using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Ion.Sdk.Ddr.Models.CommonModels.GraphValueTypeInfo"/>
    /// </summary>
    [DebuggerDisplay("GraphValueTypeInfo: Id = {Id}; Name = {Name}")]
    public class GraphValueTypeInfo : BaseWrapper<Models.CommonModels.GraphValueTypeInfo>, IParameterValueTypeInfo
    {
    }
}
