/*
 * Same four flags as InstrumentProperties, but as a separate type; all default to false.
 */
namespace Ion.Sdk.Ddr.Models.PropertiesModels
{
	public class PcProperties
	{
		public bool VisibleInSettings { get; set; }

		public bool EditableInSettings { get; set; }

		public bool VisibleLocal { get; set; }

		public bool EditableLocal { get; set; }
	}
}
