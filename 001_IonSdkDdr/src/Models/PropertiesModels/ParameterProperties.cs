/*
 * Three parameter flags, each false until set.
 */
namespace Ion.Sdk.Ddr.Models.PropertiesModels
{
	public class ParameterProperties
	{
		public bool AllowCustomValues { get; set; }

		public bool AllowCustomDropDownValues { get; set; }

		public bool IsObsolete { get; set; }
	}
}
