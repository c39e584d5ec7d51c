using System.Diagnostics;
using Ion.Sdk.Ddr.Models.CommonModels;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Сведения об определенной версии.
	/// </summary>
	[DebuggerDisplay("VersionInfo: Id = {Id}; Name = {Name}")]
	public class VersionInfo : BaseWrapper<Models.CommonModels.VersionInfo> {
		/// <summary>
		///     Версия.
		/// </summary>
		public string? Version => BaseModel.Version;
	}
}
