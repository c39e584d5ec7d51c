/*
 * Resolves a wrapped model's display text in a chosen language, either from the model itself or
 * from a translation found through DataProvider.Default.
 */
using Ion.Sdk.Ddr.Models.Base;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Базовый класс обертки.
	/// </summary>
	public abstract class BaseTranslateWrapper<T, TTran> : BaseWrapper<T>
		where T : IModel, new()
		where TTran : TranslationModel {
		/// <summary>
		/// Получение перевода.
		/// </summary>
		/// <param name="languageInfo">Язык.</param>
		public string? GetText(LanguageInfo? languageInfo) {
			// Language id -1 reads the model's own Caption, or its Name when Caption is empty; a
			// model without a caption falls through to the translation lookup with id -1.
			if (languageInfo?.Id == -1) {
				if (BaseModel is IObjectWithCaption baseModel) {
					if (string.IsNullOrEmpty(baseModel.Caption)) {
						return BaseModel.Name;
					}

					return baseModel.Caption;
				}
			}

			if (languageInfo == null) {
				return null;
			}

			var tempTran = (TranslationModel)DataProvider.Default
				.GetTranModelOnlyId<TTran, T>(languageInfo.Id, BaseModel.Id);
			if (tempTran == null) {
				return null;
			}

			return tempTran.Caption;
		}
	}
}
