/*
 * Describes a measurement parameter: value type, unit and prefix ids, an optional pointer to
 * another parameter, formula and value ids, regions, and PC, instrument and parameter property
 * groups. Through IParameterInfo, IInstrumentSupportInfoList, IExportModel and ILargeModelToDict
 * it can be handled alongside StructureParameterInfo, whose members it mirrors.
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
	[DebuggerDisplay("MeasurementParameterInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class MeasurementParameterInfo :
		Model, IParameterInfo, IInstrumentSupportInfoList, IExportModel, ILargeModelToDict
	{
		public int ValueDataTypeId { get; set; }

		public int UnitId { get; set; }

		public int UnitPrefixId { get; set; }

		/// <summary>
		/// Nullable, so a missing pointer is null rather than 0.
		/// </summary>
		public int? ParameterInfoPointerId { get; set; }

		public List<int> FormulaInfoIds { get; set; } = new List<int>();

		public List<int> ValueInfoIds { get; set; } = new List<int>();

		public string KeyStringName { get; set; }

		public string Caption { get; set; }

		public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();

		public bool IsGlobal { get; set; }

		public bool IsLocked { get; set; }

		/// <summary>
		/// Not initialised: PcProperties, InstrumentProperties and ParameterProperties stay null
		/// until assigned, unlike the list properties, which start empty.
		/// </summary>
		public PcProperties PcProperties { get; set; }

		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();

		public InstrumentProperties InstrumentProperties { get; set; }

		public ParameterProperties ParameterProperties { get; set; }
	}
}
