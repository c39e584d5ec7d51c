/*
 * Caches reference data per model type. The first request for a type loads its list through the
 * service DataInstance gives for that model. Depending on the interfaces the type implements, that
 * load also builds side indexes by parent id, by Id, by GuId or by region. Translations are loaded
 * separately on their first lookup and indexed by language, then by base id when the translation
 * has one, then by id. Each lookup method first triggers the load if the type is absent, and load
 * times per type are kept in two diagnostic maps.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Ion.Sdk.Ddr.Models.Base;
using Ion.Sdk.Ddr.Models.CommonModels;
using CommonRegionInfo = Ion.Sdk.Ddr.Models.CommonModels.RegionInfo;

namespace Ion.Sdk.Ddr {
	/// <summary>
	///     Класс для хранения закешированных данных.
	/// </summary>
	[SuppressMessage("ReSharper", "InconsistentlySynchronizedField")]
	public class DataCache : DataProvider {
		/// <summary>
		///     Экземпляр класса.
		/// </summary>
		[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
		public static readonly DataCache Instance = new();

		/// <summary>
		///     Содержит сведения о затраченном времени.
		/// </summary>
		private readonly ConcurrentDictionary<Type, TimeSpan> _diagnostic = new();

		/// <summary>
		/// Содержит сведения о затраченном времени для отсоединения переведенных справочников.
		/// </summary>
		private readonly ConcurrentDictionary<Type, TimeSpan> _tranDiagnostic = new();

		/// <summary>
		///     Словарь мастер-регионов, ключом выступает ID региона.
		/// </summary>
		private readonly ConcurrentDictionary<int, CommonRegionInfo> _masterRegionsDict = new();

		/// <summary>
		///     Одноуровневые регионы.
		/// </summary>
		private readonly
			ConcurrentDictionary<string, CommonRegionInfo>
			_regionsDict = new();

		/// <summary>
		///     Основной словарь с сущностями.
		/// </summary>
		private readonly ConcurrentDictionary<Type, IList> _dictionary = new();

		/// <summary>
		///     Словарь, хранящий сущности, ключом является ID родителя.
		/// </summary>
		private readonly ConcurrentDictionary<Type, Dictionary<int, IList>> _parentSplittedDictionary = new();

		/// <summary>
		///     Словарь, хранящий сущности большой структуры, ключом является ID.
		/// </summary>
		private readonly ConcurrentDictionary<Type, ConcurrentDictionary<int, Model>> _largeStructureDictionary = new();

		/// <summary>
		/// Per model type, items keyed by GuId; filled only for types implementing
		/// IGuIdLargeModelToDict.
		/// </summary>
		private readonly ConcurrentDictionary<Type, ConcurrentDictionary<string, GuIdModel>>
			_largeGuIdStructureDictionary = new();

		/// <summary>
		///     Словарь, хранящий все переводы моделей.
		/// </summary>
		private readonly ConcurrentDictionary<Type, Type> _dictionaryTranslator = new();

		/// <summary>
		///     Словарь, хранящий переводы.
		/// </summary>
		private readonly ConcurrentDictionary<Type, Dictionary<int, Dictionary<int, TranslationModel>>>
			_parentSplitteddictionaryOnlyIdTranslator = new();

		/// <summary>
		///     Словарь, хранящий переводы.
		/// </summary>
		private readonly ConcurrentDictionary<Type, Dictionary<int, Dictionary<int, Dictionary<int, TranslationModel>>>>
			_parentSplitteddictionaryTranslator = new();

		/// <summary>
		///     Выбор хранилища бинарных данных.
		/// </summary>
		public BinaryStore BinaryStore { get; set; } = BinaryStore.Default;

		/// <summary>
		/// Splits regions into two indexes: those without a master go to the master map by Id, the
		/// others to the flat map keyed by master id, an underscore and mask value, so master 5
		/// with mask 8 becomes "5_8". TryAdd keeps the first region for a repeated key.
		/// </summary>
		private void SaveDictionaryRegionInfo<T>(List<T> list)
			where T : IBaseModel {
			foreach (var region in list.OfType<CommonRegionInfo>()) {
				if (region.MasterRegionInfoId == null) {
					// мастер-региона нет - это мастер-регион
					_masterRegionsDict.TryAdd(region.Id, region);
				} else {
					// не мастер-регион
					_regionsDict.TryAdd(region.MasterRegionInfoId + "_" + region.MaskValue, region);
				}
			}
		}

		/// <summary>
		/// Builds a language → id → translation index for translations without a base id. A type
		/// already indexed is skipped, and a repeated id within one language keeps its first item;
		/// for example two items with lang 1 and id 7 leave one entry under [1][7].
		/// </summary>
		private void SaveDictionaryTranslateOnlyId<TTRan, T>(List<TTRan> list)
			where TTRan : TranslationModel
			where T : IModel {
			if (_parentSplitteddictionaryOnlyIdTranslator.ContainsKey(typeof(T))) {
				return;
			}

			var baseIdDict = new Dictionary<int, Dictionary<int, TranslationModel>>();
			foreach (var item in list) {
				var parentId = item.LangId;
				var id = item.Id;
				if (!baseIdDict.ContainsKey(parentId)) {
					var dict = new Dictionary<int, TranslationModel>();
					baseIdDict.Add(parentId, dict);
				}

				if (!baseIdDict[parentId].ContainsKey(id)) {
					baseIdDict[parentId].Add(id, item);
				}
			}

			_parentSplitteddictionaryOnlyIdTranslator.TryAdd(typeof(T), baseIdDict);
		}

		/// <summary>
		/// Builds a language → base id → id index; a translation whose BaseId is null is filed
		/// under base id -1, so callers pass -1 for a model without a base. Only the first item for
		/// a repeated key is kept, and an already indexed type is skipped.
		/// </summary>
		private void SaveDictionaryTranslateParent<TTRan, T>(List<TTRan> list)
			where TTRan : TranslationModel
			where T : IModel {
			if (_parentSplitteddictionaryTranslator.ContainsKey(typeof(T))) {
				return;
			}

			var baseIdDict = new Dictionary<int, Dictionary<int, Dictionary<int, TranslationModel>>>();
			foreach (var item in list) {
				var parentId = -1;
				var tranModelWithBaseId = (IBaseTrModelWithBaseId)item;
				var id = item.Id;
				var tempBaseId = tranModelWithBaseId.BaseId;
				if (tempBaseId != null) {
					parentId = tempBaseId.Value;
				}

				var langId = item.LangId;
				if (!baseIdDict.ContainsKey(langId)) {
					var dict = new Dictionary<int, Dictionary<int, TranslationModel>>();
					baseIdDict.Add(langId, dict);
				}

				if (!baseIdDict[langId].ContainsKey(parentId)) {
					var dict = new Dictionary<int, TranslationModel>();
					baseIdDict[langId].Add(parentId, dict);
				}

				if (!baseIdDict[langId][parentId].ContainsKey(id)) {
					baseIdDict[langId][parentId].Add(id, item);
				}
			}

			_parentSplitteddictionaryTranslator.TryAdd(typeof(T), baseIdDict);
		}

		private void StoreInfoTranslator<TTRan, T>()
			where TTRan : TranslationModel
			where T : IModel {
			var localStopWatch = new Stopwatch();
			localStopWatch.Start();
			// Marking the type first means its translations are loaded once; every later call
			// returns here without touching the indexes or the timing.
			if (!_dictionaryTranslator.TryAdd(typeof(T), typeof(T))) {
				return;
			}

			//Один родитель
			if (typeof(IBaseTrModelWithBaseId).IsAssignableFrom(typeof(TTRan))) {
				var translatorService = DataInstance.Instance.GetTranslatorServiceForModel<T, TTRan>();
				SaveDictionaryTranslateParent<TTRan, T>(translatorService.GetList());
			}

			// The checks are independent, so a translation type implementing both interfaces fills
			// both indexes, each from its own service list.
			if (typeof(IBaseTrModelNoBaseId).IsAssignableFrom(typeof(TTRan))) {
				var translatorService = DataInstance.Instance.GetTranslatorServiceForModel<T, TTRan>();
				SaveDictionaryTranslateOnlyId<TTRan, T>(translatorService.GetList());
			}

			localStopWatch.Stop();
			if (_tranDiagnostic.ContainsKey(typeof(T))) {
				_tranDiagnostic[typeof(T)] = _tranDiagnostic[typeof(T)].Add(localStopWatch.Elapsed);
			} else {
				_tranDiagnostic[typeof(T)] = localStopWatch.Elapsed;
			}
		}

		/// <summary>
		/// Indexes a loaded list by Id for types implementing ILargeModelToDict; on a duplicate Id
		/// the first item stays, and TryAdd leaves an existing index for the type untouched.
		/// </summary>
		private void SaveDictionaryLargeModel<T>(List<T> list, Type type)
			where T : Model {
			ConcurrentDictionary<int, Model> ValueFactory() {
				var localDict = new ConcurrentDictionary<int, Model>();
				foreach (var item in list) {
					if (!localDict.ContainsKey(item.Id)) {
						localDict.TryAdd(item.Id, item);
					}
				}

				return localDict;
			}

			// базовый словарь типа объекта.
			_largeStructureDictionary.TryAdd(type, ValueFactory());
		}

		/// <summary>
		/// Same as the Id index but keyed by GuId; a repeated GuId keeps the first item.
		/// </summary>
		private void SaveGuIdDictionaryLargeModel<T>(List<T> list, Type type)
			where T : GuIdModel {
			ConcurrentDictionary<string, GuIdModel> ValueFactory() {
				var localDict = new ConcurrentDictionary<string, GuIdModel>();
				foreach (var item in list) {
					if (!localDict.ContainsKey(item.GuId)) {
						localDict.TryAdd(item.GuId, item);
					}
				}

				return localDict;
			}

			// базовый словарь типа объекта.
			_largeGuIdStructureDictionary.TryAdd(type, ValueFactory());
		}

		/// <summary>
		/// Groups child items by ParentId into List&lt;T&gt; buckets, skipping items that are not
		/// IChildObject or have no parent; items with ParentId 3, 3 and 4 yield bucket 3 with two
		/// items and bucket 4 with one. The bucket type matters because GetList(parentId) casts it
		/// back to List&lt;T&gt;.
		/// </summary>
		private void SaveDictionaryParent<T>(List<T> list) where T : BaseModel {
			// словарь <значение поля Id родителя, ссылка на список>
			Dictionary<int, IList> ValueFactory() {
				var localDict = new Dictionary<int, IList>();
				foreach (var item in list) {
					if (item is not IChildObject childObject) {
						continue;
					}

					if (childObject.ParentId == null) {
						continue;
					}

					var parentId = childObject.ParentId;
					if (parentId == null) {
						continue;
					}

					var parentIdValue = parentId.Value;
					if (!localDict.ContainsKey(parentIdValue)) {
						localDict.Add(parentIdValue, new List<T>());
					}

					localDict[parentIdValue].Add(item);
				}

				return localDict;
			}

			_parentSplittedDictionary.TryAdd(typeof(T), ValueFactory());
		}

		/// <summary>
		///     Возвращает словарь элементов по ID.
		/// </summary>
		/// <typeparam name="T">Тип объекта.</typeparam>
		/// <returns>Словарь элементов.</returns>
		public ConcurrentDictionary<int, Model> GetLargeDictionary<T>() where T : Model {
			// The Id index exists only after the type's list is loaded, so a missing list is
			// loaded first; only a type implementing ILargeModelToDict gets an index, and for any
			// other the indexer throws KeyNotFoundException.
			if (!_dictionary.ContainsKey(typeof(T))) {
				GetList<T>();
			}

			return _largeStructureDictionary[typeof(T)];
		}

		/// <summary>
		///     Возвращает словарь элементов по GuId.
		/// </summary>
		/// <typeparam name="T">Тип объекта.</typeparam>
		/// <returns>Словарь элементов.</returns>
		public ConcurrentDictionary<string, GuIdModel> GetLargeGuIdDictionary<T>() where T : GuIdModel {
			// Same loading rule as GetLargeDictionary, for types implementing
			// IGuIdLargeModelToDict.
			if (!_dictionary.ContainsKey(typeof(T))) {
				GetList<T>();
			}

			return _largeGuIdStructureDictionary[typeof(T)];
		}

		/// <inheritdoc />
		public override List<T>? GetList<T>(int? parentId) {
			// A null parent id yields null, not an empty list.
			if (parentId == null) {
				return null;
			}

			var parentIdValue = parentId.Value;
			if (!_dictionary.ContainsKey(typeof(T))) {
				GetList<T>();
			}

			// A type with a parent index but no bucket for this id yields a new empty list;
			// otherwise the stored List<T> bucket itself is returned, so changes to it alter the
			// cache.
			if (_parentSplittedDictionary.TryGetValue(typeof(T), out _) &&
			    !_parentSplittedDictionary[typeof(T)].ContainsKey(parentIdValue)) {
				return new List<T>();
			}

			var itemValue = _parentSplittedDictionary[typeof(T)][parentIdValue];
			return itemValue as List<T>;
		}

		/// <inheritdoc />
		public override ConcurrentDictionary<int, CommonRegionInfo> GetMasterRegionsDict() {
			// Region indexes are only filled as a side effect of loading the region list, so that
			// load is forced first.
			if (!_dictionary.ContainsKey(typeof(CommonRegionInfo))) {
				GetList<CommonRegionInfo>();
			}

			return _masterRegionsDict;
		}

		/// <inheritdoc />
		public override ConcurrentDictionary<string, CommonRegionInfo> GetRegionsDict() {
			if (!_dictionary.ContainsKey(typeof(CommonRegionInfo))) {
				GetList<CommonRegionInfo>();
			}

			return _regionsDict;
		}

		/// <inheritdoc />
		public override T GetModel<T>(int id, bool checkExistence = false) {
			// Without checkExistence a missing id throws KeyNotFoundException from the indexer;
			// with it, a missing id returns null.
			if (!checkExistence) {
				return GetLargeDictionary<T>()[id] as T;
			}

			var dict = GetLargeDictionary<T>();
			if (dict != null && dict.ContainsKey(id)) {
				return dict[id] as T;
			}

			return default(T);
		}

		/// <inheritdoc />
		public override T GetGuIdModel<T>(string guId, bool checkExistence = false) {
			// Same rules as GetModel, keyed by GuId.
			if (!checkExistence) {
				return GetLargeGuIdDictionary<T>()[guId] as T;
			}

			var dict = GetLargeGuIdDictionary<T>();
			if (dict != null && dict.ContainsKey(guId)) {
				return dict[guId] as T;
			}

			return default(T);
		}

		/// <inheritdoc />
		public override List<T> GetListFromIds<T>(List<int> ids) {
			// Result order follows ids and repeated ids give repeated entries; an id missing from
			// the cache throws KeyNotFoundException.
			var returnList = new List<T>();
			var dict = GetLargeDictionary<T>();
			foreach (var item in ids) {
				returnList.Add(dict[item] as T);
			}

			return returnList;
		}

		/// <inheritdoc />
		public override List<T> GetListFromIds<T>(List<string> guIds) {
			var returnList = new List<T>();
			var dict = GetLargeGuIdDictionary<T>();
			foreach (var item in guIds) {
				returnList.Add(dict[item] as T);
			}

			return returnList;
		}

		/// <inheritdoc />
		public override List<T>? GetList<T>() {
			// A cached type returns the stored list itself, shared by all callers.
			if (_dictionary.ContainsKey(typeof(T))) {
				return _dictionary[typeof(T)] as List<T>;
			}

			var localStopWatch = new Stopwatch();
			localStopWatch.Start();
			localStopWatch.Stop();
			if (_diagnostic.ContainsKey(typeof(T))) {
				_diagnostic[typeof(T)] = _diagnostic[typeof(T)].Add(localStopWatch.Elapsed);
			} else {
				_diagnostic[typeof(T)] = localStopWatch.Elapsed;
			}

			// On first load the service list is fetched and, depending on the interfaces T
			// implements, parent, Id, GuId and region indexes are built before the list is stored.
			// GetOrAdd may run the factory more than once when threads race; the index builders
			// use TryAdd or early returns, so the first index stored per type is kept.
			return _dictionary.GetOrAdd(typeof(T), _ => new Lazy<IList>(() => {
				var service = DataInstance.Instance.GetServiceForModel<T>();
				var list = service.GetList();

				if (typeof(IChildObject).IsAssignableFrom(typeof(T))) {
					SaveDictionaryParent(list);
				}

				if (typeof(ILargeModelToDict).IsAssignableFrom(typeof(T))) {
					var localList = list.OfType<Model>().ToList();
					SaveDictionaryLargeModel(localList, typeof(T));
				}

				if (typeof(IGuIdLargeModelToDict).IsAssignableFrom(typeof(T))) {
					var localList = list.OfType<GuIdModel>().ToList();
					SaveGuIdDictionaryLargeModel(localList, typeof(T));
				}

				if (typeof(CommonRegionInfo) == typeof(T)) {
					SaveDictionaryRegionInfo(list);
				}

				return list;
			}).Value) as List<T>;
		}

		/// <inheritdoc />
		public override TranslationModel? GetTranModel<TTRan, T>(int langId, int? baseId, int id) {
			// Обрежем сразу, если baseId == null
			if (baseId == null) {
				// A null base id never matches, so it returns null before loading any
				// translations.
				return null;
			}

			if (!_dictionaryTranslator.ContainsKey(typeof(T))) {
				StoreInfoTranslator<TTRan, T>();
			}

			// Each level is checked so a missing language, base id or id falls through to a new,
			// empty TTRan rather than null.
			if (_parentSplitteddictionaryTranslator.TryGetValue(typeof(T), out _)
			    && _parentSplitteddictionaryTranslator[typeof(T)].ContainsKey(langId)
			    && _parentSplitteddictionaryTranslator[typeof(T)][langId].ContainsKey(baseId.Value)
			    && _parentSplitteddictionaryTranslator[typeof(T)][langId][baseId.Value].ContainsKey(id)) {
				return _parentSplitteddictionaryTranslator[typeof(T)][langId][baseId.Value][id];
			}

			// возвращаем перевод по-умолчанию
			return new TTRan();
		}

		/// <inheritdoc />
		public override TTRan GetTranModelOnlyId<TTRan, T>(int langId, int id) {
			// Unlike GetTranModel, a miss here yields null instead of a new TTRan.
			if (!_dictionaryTranslator.ContainsKey(typeof(T))) {
				StoreInfoTranslator<TTRan, T>();
			}

			if (_parentSplitteddictionaryOnlyIdTranslator.TryGetValue(typeof(T), out _)
			    && _parentSplitteddictionaryOnlyIdTranslator[typeof(T)].ContainsKey(langId)
			    && _parentSplitteddictionaryOnlyIdTranslator[typeof(T)][langId].ContainsKey(id)) {
				return _parentSplitteddictionaryOnlyIdTranslator[typeof(T)][langId][id] as TTRan;
			}

			//возвращаем null в случае отсутствия данных
			return default(TTRan);
		}

		/// <inheritdoc />
		public override ConcurrentDictionary<Type, TimeSpan> GetDiagnostic() => _diagnostic;

		/// <inheritdoc />
		public override ConcurrentDictionary<Type, TimeSpan> GetTranDiagnostic() => _tranDiagnostic;
	}
}
