using System.Diagnostics;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Ion.Sdk.Ddr.Models.CommonModels.AxesValueTypeInfo"/>
    /// </summary>
    [DebuggerDisplay("AxesValueTypeInfo: Id = {Id}; Name = {Name}")]
    public class AxesValueTypeInfo : BaseWrapper<Models.CommonModels.AxesValueTypeInfo>, IParameterValueTypeInfo
    {
    }
}
