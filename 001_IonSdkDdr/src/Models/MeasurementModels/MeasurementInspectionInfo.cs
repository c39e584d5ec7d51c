/*
 * Describes one measurement inspection: its type and data type ids, visibility and obsolete flags,
 * area group ids, regions and instrument support. It adds no interfaces beyond what Model brings.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
    using Ion.Sdk.Ddr.Models.Base;
    using Ion.Sdk.Ddr.Models.CommonModels;
    using Ion.Sdk.Ddr.Models.InstrumentModels;
    [DebuggerDisplay("MeasurementInspectionInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
    public class MeasurementInspectionInfo : Model
	{
		/// <summary>
		/// Nullable, so null means no parent inspection id is set; the other id fields here default
		/// to 0 instead.
		/// </summary>
		public int? ParentInspectionInfoId { get; set; }

		public int MeasurementInspectionTypeId { get; set; }
		public int DataTypeId { get; set; }
		public bool IsVisible { get; set; }
		public bool IsObsolete { get; set; }
		public List<int> AreaGroupsIds { get; set; } = new List<int>();
		public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();
		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();
	}
}
