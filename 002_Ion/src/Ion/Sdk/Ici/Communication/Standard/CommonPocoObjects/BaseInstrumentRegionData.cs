/*
 * Holds a region's name, code, numeric region id and a child value, with no behavior.
 */
namespace Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects
{
	internal class BaseInstrumentRegionData
	{
		public string Name { get; set; }

		public string Code { get; set; }

		public int RegionId { get; set; }

		public int ChildMasValue { get; set; }
	}
}
