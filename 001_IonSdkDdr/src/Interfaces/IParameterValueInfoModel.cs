/*
 * Mutable parameter-value model. ChildTypeId is a raw int, unlike the ParameterChildType enum on
 * IParameterValueInfo. Parent and child ids are nullable, and the flags, key string, caption and
 * regions are all settable.
 */
using Ion.Sdk.Ddr.Models.Base;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.InstrumentModels;
using System.Collections.Generic;

namespace Ion.Sdk.Ddr.Interfaces
{
    public interface IParameterValueInfoModel : IModel , IIdentifiableObject, IInstrumentSupportInfoList
    {


        int ChildTypeId { get; set; }

        int? ParentId { get; set; }

        int? ChildId { get; set; }

        bool IsDefaultValue { get; set; }

        bool IsObsolete { get; set; }

        string KeyStringName { get; set; }

        string Caption { get; set; }

        List<SimpleRegionInfo> RegionInfos { get; set; }
    }
}
