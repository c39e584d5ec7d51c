/*
 * Holds one flag, with a copy constructor that duplicates it from another instance.
 */
namespace Ion.Sdk.Ici.Data.VintageGenObjects
{
	internal class VintageBoolDefines
	{
		public bool IsValueWithUnit { get; set; }

		public VintageBoolDefines ()
		{
		}

		public VintageBoolDefines (VintageBoolDefines originalInstance)
		{
			this.IsValueWithUnit = originalInstance.IsValueWithUnit;
		}
	}
}
