/*
 * Pairs a region number with a 64-bit child mask; the parameterless constructor leaves both at
 * zero.
 */
namespace Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects
{
	internal class RegionChildMask
	{
		public int Region { get; set; }

		public long ChildMask { get; set; }

		public RegionChildMask()
		{
		}

		public RegionChildMask(int region, long childMask)
		{
			this.Region = region;
			this.ChildMask = childMask;
		}
	}
}
