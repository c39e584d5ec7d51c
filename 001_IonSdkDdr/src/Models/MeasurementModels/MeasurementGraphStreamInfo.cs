/*
 * Describes a graph stream with a caption, key string, obsolete flag and instrument support, and
 * refers to its axes only by the integer ids in AxisInfoIds.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Ion.Sdk.Ddr.Models.MeasurementModels
{
	using Ion.Sdk.Ddr.Models.Base;
	using Ion.Sdk.Ddr.Models.InstrumentModels;
	[DebuggerDisplay("MeasurementGraphStreamInfo: Id = {" + nameof(Id) + "}; Name = {" + nameof(Name) + "}")]
	public class MeasurementGraphStreamInfo : Model, ILargeModelToDict
	{
		public bool IsObsolete { get; set; }
		public string KeyStringName { get; set; }
		public string Caption { get; set; }
		/// <summary>
		/// Empty by default; it holds ids, not axis objects.
		/// </summary>
		public List<int> AxisInfoIds { get; set; } = new List<int>();
		public List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; } =
			new List<InstrumentSupportInfo>();
	}
}
