/*
 * Describes a measurement result: value type, unit and prefix ids, a flag for showing the unit and
 * prefix, a caption, value ids, regions and property groups. Unlike MeasurementParameterInfo, it
 * has no formula ids and no parameter pointer.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
	using Ion.Sdk.Ddr.Interfaces;
	using Ion.Sdk.Ddr.Models.Base;
	using Ion.Sdk.Ddr.Models.CommonModels;
	using Ion.Sdk.Ddr.Models.InstrumentModels;
	using Ion.Sdk.Ddr.Models.PropertiesModels;
	[DebuggerDisplay("MeasurementResultInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class MeasurementResultInfo : Model, IExportModel, ILargeModelToDict, IInstrumentSupportInfoList, IObjectWithCaption
	{
		public int ValueDataTypeId { get; set; }
		public int UnitId { get; set; }
		public int UnitPrefixId { get; set; }
		/// <summary>
		/// This is only a flag; UnitId and UnitPrefixId are stored whatever its value.
		/// </summary>
		public bool DisplayUnitAndPrefix { get; set; }
		public string KeyStringName { get; set; }
		public string Caption { get; set; }
		public List<int> ValueInfoIds { get; set; } = new List<int>();
		public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();
		/// <summary>
		/// Null by default, as are InstrumentProperties and ParameterProperties.
		/// </summary>
		public PcProperties PcProperties { get; set; }

		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();

		public InstrumentProperties InstrumentProperties { get; set; }

		public ParameterProperties ParameterProperties { get; set; }
	}
}
