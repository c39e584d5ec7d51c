using Ion.Sdk.Ddr;
using System.Collections.Generic;

namespace Ion.Sdk.Idi
{
	/// <summary>
	/// Class to provide equality comparison for Info objects
	/// </summary>
	internal class InfoComparer<TInfo> : IEqualityComparer<TInfo> where TInfo : IIdentifiableObject
	{
		public bool Equals(TInfo a, TInfo b)
		{
			if (a == null || b == null)
				return false;
			else
				return a.Id == b.Id;
		}

		public int GetHashCode(TInfo a)
		{
			return a == null ? 0 : a.Id.GetHashCode();
		}
	}
}
