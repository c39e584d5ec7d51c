/*
 * Four boolean flags for instrument visibility and editability, in settings and locally, all false
 * by default.
 */
namespace Ion.Sdk.Ddr.Models.PropertiesModels
{
	public class InstrumentProperties
	{
		public bool VisibleInSettings { get; set; }

		public bool EditableInSettings { get; set; }

		public bool VisibleLocal { get; set; }

		public bool EditableLocal { get; set; }
	}
}
