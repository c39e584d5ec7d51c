using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using CommonRegionInfo = Ion.Sdk.Ddr.Models.CommonModels.RegionInfo;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Сведения об определенном регионе.
	/// </summary>
	[DebuggerDisplay("RegionInfo: Id = {Id}; Name = {Name}")]
	public class RegionInfo : BaseWrapper<CommonRegionInfo>, IRegionInfo, IIdentifiableObject, ITranslatable, IObsoleteObject {
		/// <inheritdoc />
		public uint MaskValue => BaseModel.MaskValue;

		/// <inheritdoc />
		public int? MasterRegionInfoId => BaseModel.MasterRegionInfoId;

		/// <inheritdoc />
		public bool IsObsolete => BaseModel.IsObsolete;

		/// <summary>
		///     Возвращает текст по ключу для указанного языка.
		/// </summary>
		/// <param name="languageInfo">Код языка.</param>
		/// <returns>Текст.</returns>
		public string GetText(LanguageInfo? languageInfo) {
			// Код документа.
			// ReSharper disable once VariableHidesOuterVariable
			var documentDummyLanguageId = -1;
			// Language -1 always returns the stored Name, with no translation lookup.
			if (languageInfo == null || languageInfo.Id == documentDummyLanguageId) {
				return BaseModel.Name;
			}

			// Master regions are looked up under parent -1, the group that holds translations
			// without a BaseId. A missing translation comes back as an empty model with a null
			// Caption, which falls back to Name.
			return (DataProvider.Default
				.GetTranModel<DataRegionsInfo, CommonRegionInfo>(languageInfo.Id, BaseModel.MasterRegionInfoId ?? -1, BaseModel.Id))
				?.Caption ?? BaseModel.Name;
		}

		/// <summary>
		///     Компаратор для списка регионов.
		///     <remarks>Method GetHashCode BAD! It works, but it's bad!</remarks>
		/// </summary>
		public class Comparer : EqualityComparer<RegionInfo> {
			/// <inheritdoc />
			public override bool Equals(RegionInfo? x, RegionInfo? y) => (x?.MasterRegionInfoId == y?.MasterRegionInfoId) && (x?.Id == y?.Id);

			/// <inheritdoc />
			public override int GetHashCode(RegionInfo obj) => obj.MaskValue.GetHashCode();
		}
	}
}
