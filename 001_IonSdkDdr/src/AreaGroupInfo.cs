using System.Collections.Generic;
using Ion.Sdk.Ddr.Models.CommonModels;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Сведение об определенных областях.
	/// </summary>
	public class AreaGroupInfo : BaseWrapper<Models.CommonModels.AreaGroupInfo>, IObsoleteObject, IIdentifiableObject, IAreaGroupInfo {
		/// <summary>
		/// Заголовок.
		/// </summary>
		public string Caption => BaseModel.Caption;

		/// <summary>
		///     Описание.
		/// </summary>
		public string Description => BaseModel.Description;

		/// <summary>
		///     Устарел или нет.
		/// </summary>
		public bool IsObsolete => BaseModel.IsObsolete;

		/// <inheritdoc />
		public List<SimpleRegionInfo> SimpleRegionInfoList => BaseModel.RegionInfoList;
	}
}
