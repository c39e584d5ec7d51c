using Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
	/// <summary>
	/// Parent class for all container wrappers
	/// </summary>
	public abstract class Container<TInfo> : IInfoObject<TInfo>, IInfoObject where TInfo : IIdentifiableObject
	{
		internal abstract bool IsModifiable { get; }

		/// <summary>
		/// Region this object is accessed from
		/// </summary>
		public Region Region { get; }

		/// <summary>
		/// Information DDR node for this object
		/// </summary>
		public TInfo Info { get; protected set; }

		/// <summary>
		/// Base identifier of this container in the info object
		/// </summary>
		public int BaseId { get; internal set; } = -1;

		/// <summary>
		/// Create a container
		/// </summary>
		protected Container(TInfo info, Region region)
		{
			Info = info;
			Region = region;
			if (info != null)
				BaseId = info.Id;
		}

		object IInfoObject.GetInfo()
		{
			return Info;
		}
	}
}
