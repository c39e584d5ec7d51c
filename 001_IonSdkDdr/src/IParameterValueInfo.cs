/*
 * Read-only description of one parameter value: its name, default flag, child type and id, and
 * region and instrument support lists. It combines the identity, translation, key-string, parent
 * and obsolete contracts.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ddr
{
    public interface IParameterValueInfo : IIdentifiableObject , ITranslatable , IKeyStringObject , IIdentifiableWithParentObject , IObsoleteObject
    {
        string Name { get; }
        List<Models.CommonModels.SimpleRegionInfo> SimpleRegionInfoList { get; }
        /// <summary>
        /// The attribute has no error flag, so reading this property still compiles but gives a
        /// warning.
        /// </summary>
        [Obsolete("Use SimpleRegionInfoList")]
        IEnumerable<RegionInfo> RegionInfoList { get; }
        bool IsDefaultValue { get; }

        ParameterChildType ChildTypeId { get; }

        int? ChildId { get; }

        IEnumerable<InstrumentSupportInfo> InstrumentSupportInfoList
        {
            get;
        }
    }
}
