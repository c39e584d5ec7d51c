using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.InstrumentModels;
using CommonRegionInfo = Ion.Sdk.Ddr.Models.CommonModels.RegionInfo;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Сведения об определенном варианте инструмента.
	/// </summary>
	[DebuggerDisplay("InstrumentVariantInfo: Id = {Id}; Name = {Name}")]
	public class InstrumentVariantInfo : BaseWrapper<Models.InstrumentModels.InstrumentVariantInfo>, IIdentifiableObject, ITranslatable, IObsoleteObject {
		/// <inheritdoc />
		public string Code => BaseModel.Code;

		/// <summary>
		///     Список областей в которых инструмент доступен для поиска и выбора.
		/// </summary>
		public List<SimpleRegionInfo> SimpleRegionInfoList => BaseModel.InRegions;

		/// <summary>
		///     Список областей в которых инструмент доступен для поиска и выбора.
		/// </summary>
		[System.Obsolete("Use SimpleRegionInfoList")]
		public IEnumerable<RegionInfo> RegionInfoList => BaseWrapper.Default.ConvertListToWrapped<RegionInfo, CommonRegionInfo>(
			BaseWrapper.Default.ConvertSimpleRegionToRegionInfo(BaseModel.InRegions)
		);

		/// <inheritdoc />
		public bool IsObsolete => BaseModel.IsObsolete;

		/// <summary>
		///     Возвращает текст по ключу для указанного языка.
		/// </summary>
		/// <param name="languageInfo">Код языка.</param>
		/// <returns>Текст.</returns>
		public string? GetText(LanguageInfo? languageInfo) {
			// Согласно документации
			return BaseModel.Name;
		}
	}
}
