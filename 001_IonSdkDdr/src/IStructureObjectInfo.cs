/*
 * Read-only structure object with a name, parent links, parameter and sub-parameter lists, and the
 * one parameter used for naming the object. It is also translatable and can be marked obsolete.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ddr
{
    public interface IStructureObjectInfo : IIdentifiableObject , ITranslatable , IObsoleteObject
    {
        string Name { get; }

        IEnumerable<IStructureObjectParentInfo> ParentInfoList { get; }

        IEnumerable<IParameterInfo> ParameterInfoList { get; }
        IEnumerable<IParameterInfo> SubParameterInfoList { get; }
        IParameterInfo ObjectNamingParameterInfo { get; }
    }
}
