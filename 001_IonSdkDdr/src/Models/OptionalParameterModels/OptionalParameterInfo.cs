/*
 * Describes an optional parameter. It keeps its custom value, obsolete, global, lock and settings
 * or measurement visibility flags directly on the class. It also carries PcProperties and
 * InstrumentProperties objects but has no ParameterProperties.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.OptionalParameterModels
{
	using Ion.Sdk.Ddr.Interfaces;
	using Ion.Sdk.Ddr.Models.Base;
	using Ion.Sdk.Ddr.Models.CommonModels;
	using Ion.Sdk.Ddr.Models.InstrumentModels;
	using Ion.Sdk.Ddr.Models.PropertiesModels;
	[DebuggerDisplay("OptionalParameterInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class OptionalParameterInfo : Model, IExportModel, IObjectWithCaption
	{
		public int ValueDataTypeId { get; set; }

		public int UnitId { get; set; }

		public int UnitPrefixId { get; set; }

		public string KeyStringName { get; set; }
		public string Caption { get; set; }

		public List<int> ValueInfoIds { get; set; } = new List<int>();
		public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();
		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();

		/// <summary>
		/// This property and AllowCustomValues in ParameterProperties are separate members, so
		/// setting one does not change the other.
		/// </summary>
		public bool AllowCustumValues { get; set; }

		public bool AllowCustomDropDownValues { get; set; }

		public bool IsObsolete { get; set; }

		public bool IsGlobal { get; set; }

		public bool VisibleInSettings { get; set; }

		public bool EditableInSettings { get; set; }

		public bool VisibleInMeasurements { get; set; }

		public bool EditableInMeasurements { get; set; }

		public bool IsLocked { get; set; }

		/// <summary>
		/// Both property objects default to null, so readers need a null check before using them.
		/// </summary>
		public PcProperties PcProperties { get; set; }
		public InstrumentProperties InstrumentProperties { get; set; }
	}
}
