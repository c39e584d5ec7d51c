/*
 * Common shape of value entries such as those of measurement results and limits. It inherits Id
 * and Name from Model and adds child and parent links, default and obsolete flags, a keystring
 * name and caption. Its region and instrument support lists start empty rather than null.
 */
namespace Ion.Sdk.Ddr.Models.Base
{
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Interfaces;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;

    public class BaseParameterValueInfo : Model, IParameterValueInfoModel, IInstrumentSupportInfoList, IChildObject
    {
        public int ChildTypeId { get; set; }

        public int? ChildId { get; set; }

        public int? ParentId { get; set; }

        public List<SimpleRegionInfo> RegionInfos { get; set; } = new List<SimpleRegionInfo>();

        public bool IsDefaultValue { get; set; }

        public bool IsObsolete { get; set; }

        public string KeyStringName { get; set; }

        public string Caption { get; set; }

        public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } = new List<InstrumentSupportInfo>();
    }
}
