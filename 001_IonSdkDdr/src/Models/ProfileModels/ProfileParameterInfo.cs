/*
 * Describes a profile parameter with the same flag layout as OptionalParameterInfo, and it also
 * implements IInstrumentSupportInfoList. Besides the public id lists, it has an internal
 * ValueInfoList of StructureParameterValueInfo objects that other assemblies cannot see.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.ProfileModels
{
	using Ion.Sdk.Ddr.Interfaces;
	using Ion.Sdk.Ddr.Models.Base;
	using Ion.Sdk.Ddr.Models.CommonModels;
	using Ion.Sdk.Ddr.Models.InstrumentModels;
	using Ion.Sdk.Ddr.Models.PropertiesModels;
	using Ion.Sdk.Ddr.Models.StructureObjectsModels;
	[DebuggerDisplay("ProfileParameterInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class ProfileParameterInfo : Model, IExportModel, IInstrumentSupportInfoList, IObjectWithCaption
	{
		public int ValueDataTypeId { get; set; }

		public int UnitId { get; set; }

		public int UnitPrefixId { get; set; }

		public string KeyStringName { get; set; }
		public string Caption { get; set; }

		/// <summary>
		/// ValueInfoIds starts empty, while ValueInfoList below starts null; nothing in this class
		/// keeps the two in step.
		/// </summary>
		public List<int> ValueInfoIds { get; set; } = new List<int>();
		public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();
		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();

		/// <summary>
		/// Internal and not initialised, so it is null until code in this assembly assigns it. It
		/// holds StructureParameterValueInfo items, not ProfileParameterValueInfo.
		/// </summary>
		internal List<StructureParameterValueInfo> ValueInfoList { get; set; }

		public bool AllowCustumValues { get; set; }

		public bool AllowCustomDropDownValues { get; set; }

		public bool IsObsolete { get; set; }

		public bool IsGlobal { get; set; }

		public bool VisibleInSettings { get; set; }

		public bool EditableInSettings { get; set; }

		public bool VisibleInMeasurements { get; set; }

		public bool EditableInMeasurements { get; set; }

		public bool IsLocked { get; set; }

		public PcProperties PcProperties { get; set; }
		public InstrumentProperties InstrumentProperties { get; set; }
	}
}
