/*
 * Describes a structure object parameter with the same members and interfaces as
 * MeasurementParameterInfo, plus GenericGroupInfoId. The lists start empty, while the three
 * property objects and ParameterInfoPointerId start null.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.StructureObjectsModels
{
	using Ion.Sdk.Ddr.Interfaces;
	using Ion.Sdk.Ddr.Models.Base;
	using Ion.Sdk.Ddr.Models.CommonModels;
	using Ion.Sdk.Ddr.Models.InstrumentModels;
	using Ion.Sdk.Ddr.Models.PropertiesModels;
	[DebuggerDisplay("StructureParameterInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class StructureParameterInfo :
		Model, IParameterInfo, IInstrumentSupportInfoList, IExportModel, ILargeModelToDict
	{
		public int ValueDataTypeId { get; set; }

		public int UnitId { get; set; }

		public int UnitPrefixId { get; set; }

		/// <summary>
		/// Nullable int, so null means no pointer, which is distinct from a pointer to id 0.
		/// </summary>
		public int? ParameterInfoPointerId { get; set; }

		public List<int> FormulaInfoIds { get; set; } = new List<int>();

		public List<int> ValueInfoIds { get; set; } = new List<int>();

		public string KeyStringName { get; set; }

		public string Caption { get; set; }

		public List<SimpleRegionInfo> RegionInfoList { get; set; } = new List<SimpleRegionInfo>();

		public bool IsGlobal { get; set; }

		public bool IsLocked { get; set; }

		public PcProperties PcProperties { get; set; }

		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();

		public InstrumentProperties InstrumentProperties { get; set; }

		public ParameterProperties ParameterProperties { get; set; }

		/// <summary>
		/// A string, unlike the integer GroupGuId in SoParameterGroupIndexInfo, so matching the two
		/// needs a conversion.
		/// </summary>
		public string GenericGroupInfoId { get; set; }
	}
}
