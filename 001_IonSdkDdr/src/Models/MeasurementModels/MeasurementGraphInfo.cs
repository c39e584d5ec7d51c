/*
 * Holds the descriptive data for one measurement graph: caption, key string, value type id and
 * obsolete flag, with its streams referenced only by integer id and its instrument support kept as
 * InstrumentSupportInfo objects.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
	using Ion.Sdk.Ddr.Models.Base;
	using Ion.Sdk.Ddr.Models.InstrumentModels;
	[DebuggerDisplay("MeasurementGraphInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class MeasurementGraphInfo : Model, ILargeModelToDict
	{
		public int ValueDataTypeId { get; set; }
		public bool IsObsolete { get; set; }
		public string KeyStringName { get; set; }
		public string Caption { get; set; }
		/// <summary>
		/// Starts empty, so it is never null unless a caller assigns null.
		/// </summary>
		public List<int> StreamInfoIds { get; set; } = new List<int>();
		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();
	}
}
