using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.InstrumentModels;
using CommonRegionInfo = Ion.Sdk.Ddr.Models.CommonModels.RegionInfo;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Сведения об определенном инструменте.
	/// </summary>
	[DebuggerDisplay("InstrumentInfo: Id = {Id}; Name = {Name}")]
	public class InstrumentInfo : BaseWrapper<Models.InstrumentModels.InstrumentInfo>, IIdentifiableObject, ITranslatable, IObsoleteObject {
		/// <summary>
		///     Варианты инструмента.
		/// </summary>
		public IEnumerable<InstrumentVariantInfo> VariantInfoList => BaseWrapper.Default.ConvertListToWrapped<InstrumentVariantInfo, Models.InstrumentModels.InstrumentVariantInfo>(
			DataProvider.Default.GetListFromIds<Models.InstrumentModels.InstrumentVariantInfo>(BaseModel.VariantIds)
		);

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
		public string? Code => BaseModel.Code;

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
