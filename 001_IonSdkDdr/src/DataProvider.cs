/*
 * Declares the abstract lookup surface for cached model data: lists by parent or by ids, single
 * models by int id or string guId, translation records by language, per-type TimeSpan maps and
 * region dictionaries. Default starts as DataCache.Instance and can be reassigned, so every caller
 * using DataProvider.Default reads from whichever provider was assigned last.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Ion.Sdk.Ddr.Models.Base;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// DataProvider
    /// </summary>
    public abstract class DataProvider
    {
        /// <summary>
        /// Gets or sets the default data provider.
        /// </summary>
        public static DataProvider Default { get; set; } = DataCache.Instance;

        public abstract List<T> GetList<T>(int? parentId) where T : Model;
        public abstract T GetModel<T>(int id, bool checkExistence = false) where T : Model;
        public abstract T GetGuIdModel<T>(string guId, bool checkExistence = false) where T : GuIdModel;
        /// <summary>
        /// The int overload accepts any Model; the string overload below is limited to GuIdModel
        /// and takes guId strings.
        /// </summary>
        public abstract List<T> GetListFromIds<T>(List<int> ids) where T : Model;
        public abstract List<T> GetListFromIds<T>(List<string> guIds)where T : GuIdModel;
        public abstract List<T> GetList<T>() where T : BaseModel;

        public abstract TranslationModel GetTranModel<TTRan, T>(int langId, int? baseId, int id)
            where TTRan : TranslationModel, new()
            where T : IModel;


        public abstract TTRan GetTranModelOnlyId<TTRan, T>(int langId, int id)
            where TTRan : TranslationModel where T : IModel;


        public abstract ConcurrentDictionary<Type, TimeSpan> GetDiagnostic();

        public abstract ConcurrentDictionary<Type, TimeSpan> GetTranDiagnostic();

        public abstract ConcurrentDictionary<int, Models.CommonModels.RegionInfo> GetMasterRegionsDict();
        public abstract ConcurrentDictionary<string, Models.CommonModels.RegionInfo> GetRegionsDict();
    }
}
