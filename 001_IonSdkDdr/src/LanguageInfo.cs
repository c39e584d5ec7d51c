using System.Diagnostics;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using CommonLanguageInfo = Ion.Sdk.Ddr.Models.CommonModels.LanguageInfo;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Сведения об определенном язывке.
	/// </summary>
	[DebuggerDisplay("LanguageInfo: Id = {Id}; Name = {Name}")]
	public class LanguageInfo : BaseTranslateWrapper<CommonLanguageInfo, Models.LanguageTranslationModels.LanguageInfo>, IIdentifiableObject,
	                            ITranslatable, IObsoleteObject {
		/// <inheritdoc />
		public string? Code => BaseModel.Code;

		/// <inheritdoc />
		public bool IsObsolete => BaseModel.IsObsolete;
	}
}
