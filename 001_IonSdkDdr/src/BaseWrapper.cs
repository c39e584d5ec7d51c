/*
 * Wraps raw data models in info objects by building each wrapper empty and then calling SetModel
 * on it. It also fetches parameter value lists and translated captions through
 * DataProvider.Default, picking the provider's generic type arguments from the model's exact
 * runtime type. Translation lookups fall back to the model's own Caption when nothing is found. A
 * fourth helper expands compact region entries into full region records using two dictionaries
 * from the provider. A shared instance is available through the static Default property.
 */
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ddr.Interfaces;
using Ion.Sdk.Ddr.Models.Base;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using Ion.Sdk.Ddr.Models.MeasurementModels;
using Ion.Sdk.Ddr.Models.OptionalParameterModels;
using Ion.Sdk.Ddr.Models.ProfileModels;
using Ion.Sdk.Ddr.Models.StructureObjectsModels;
using System.Collections.Generic;

namespace Ion.Sdk.Ddr
{
    public class BaseWrapper
    {
        /// <summary>
        /// Builds T with its parameterless constructor, then passes input in through SetModel, so
        /// the wrapper holds nothing from input until that call has run.
        /// </summary>
        public T ConvertToWrapped<T, TBaseModel>(TBaseModel input)
            where T : IInfo<TBaseModel>, new()
            where TBaseModel : IBaseModel
        {
            T output = new T();
            output.SetModel(input);
            return output;
        }

        /// <summary>
        /// Returns a new, fully built list in the same order as input. An empty input gives an
        /// empty list, and a null input throws when the foreach starts.
        /// </summary>
        public IEnumerable<T> ConvertListToWrapped<T, TBaseModel>(List<TBaseModel> input)
           where T : IInfo<TBaseModel>, new()
           where TBaseModel : IBaseModel
        {
            var outputList = new List<T>();
            foreach (var item in input)
            {
                T output = new T();
                output.SetModel(item);
                outputList.Add(output);
            }
            return outputList;
        }

        /// <summary>
        /// Same build-then-SetModel pattern as ConvertToWrapped, but for IInfoProp wrappers over
        /// any reference-type model.
        /// </summary>
        public T ConvertToWrappedCompProp<T, TBaseModel>(TBaseModel input) where T : IInfoProp<TBaseModel>, new() where TBaseModel : class
        {
            T output = new T();
            output.SetModel(input);
            return output;
        }

        public IEnumerable<T> ConvertListToWrappedCompProp<T, TBaseModel>(List<TBaseModel> input)
           where T : IInfoProp<TBaseModel>, new()
        {
            var outputList = new List<T>();
            foreach (var item in input)
            {
                T output = new T();
                output.SetModel(item);
                outputList.Add(output);
            }
            return outputList;
        }

        /// <summary>
        /// Always produces the concrete ParameterInfo wrapper whatever TBaseModel is. The cast
        /// selects the IParameterInfo overload of SetModel.
        /// </summary>
        public ParameterInfo ConvertToWrappedParameterInfo<TBaseModel>(TBaseModel input)
           where TBaseModel : Models.Base.IParameterInfo
        {
            ParameterInfo output = new ParameterInfo();
            output.SetModel((Models.Base.IParameterInfo)input);
            return output;
        }

        public IEnumerable<ParameterInfo> ConvertListToWrappedParameterInfo<TBaseModel>(List<TBaseModel> input)
           where TBaseModel : Models.Base.IParameterInfo
        {
            var outputList = new List<ParameterInfo>();
            foreach (var item in input)
            {
                ParameterInfo output = new ParameterInfo();
                output.SetModel((Models.Base.IParameterInfo)item);
                outputList.Add(output);
            }
            return outputList;
        }

        /// <summary>
        /// Each item is wrapped in a ParameterValueInfo in input order, with the cast choosing the
        /// interface overload of SetModel.
        /// </summary>
        public IEnumerable<ParameterValueInfo> ConvertListToWrappedParameterValueInfo<TBaseModel>(List<TBaseModel> input)
          where TBaseModel : IParameterValueInfoModel
        {
            var outputList = new List<ParameterValueInfo>();
            foreach (var item in input)
            {
                ParameterValueInfo output = new ParameterValueInfo();
                output.SetModel((IParameterValueInfoModel)item);
                outputList.Add(output);
            }
            return outputList;
        }

        /// <summary>
        /// Matching uses exact runtime type equality, so a subclass of a listed type matches no
        /// branch. Unmatched types return null rather than an empty sequence, so callers must check
        /// for null.
        /// </summary>
        public IEnumerable<IParameterValueInfo> GetParameterValueInfoList(Models.Base.IParameterInfo model)
        {
            if (model.GetType() == typeof(StructureParameterInfo))
            {
                // The parameter's Id is the key for its value list. A structure parameter with Id
                // 7 fetches the StructureParameterValueInfo rows for 7.
                var list = DataProvider.Default.GetList<StructureParameterValueInfo>(model.Id);
                return ConvertListToWrappedParameterValueInfo(list);
            }

            if (model.GetType() == typeof(MeasurementParameterInfo))
            {
                var list = DataProvider.Default.GetList<MeasurementParameterValueInfo>(model.Id);
                return ConvertListToWrappedParameterValueInfo(list);
            }

            if (model.GetType() == typeof(MeasurementResultValueInfo))
            {
                var list = DataProvider.Default.GetList<MeasurementResultValueInfo>(model.Id);
                return ConvertListToWrappedParameterValueInfo(list);
            }

            return null;
        }

        /// <summary>
        /// Looks up a translation keyed only by language Id and parameter Id. If no translation
        /// exists, or its Caption is null, the parameter's own Caption is returned.
        /// </summary>
        public string GetParameterText(Models.Base.IParameterInfo model, LanguageInfo languageInfo)
        {
            if (model.GetType() == typeof(StructureParameterInfo))
            {
                var t = DataProvider.Default.GetTranModelOnlyId<ParameterParametersInfo, StructureParameterInfo>(languageInfo.Id, model.Id);
                return t?.Caption ?? model.Caption;
            }

            if (model.GetType() == typeof(MeasurementParameterInfo))
            {
                var t = DataProvider.Default.GetTranModelOnlyId<ParameterMeasurementParameterInfo, MeasurementParameterInfo>(languageInfo.Id, model.Id);
                return t?.Caption ?? model.Caption;
            }

            // Unlike GetParameterValueText, any other parameter type yields null instead of its
            // Caption.
            return null;
        }

        /// <summary>
        /// A value translation is keyed by language Id, the value's ParentId and its own Id. The
        /// exact runtime type picks which translation table is searched.
        /// </summary>
        public string GetParameterValueText(IParameterValueInfoModel baseModel, LanguageInfo languageInfo)
        {
            if (baseModel.GetType() == typeof(StructureParameterValueInfo))
            {
                var t = DataProvider.Default.GetTranModel<AttributeValueParametersInfo, StructureParameterValueInfo>(languageInfo.Id, baseModel.ParentId, baseModel.Id);
                return t?.Caption ?? baseModel.Caption;
            }

            if (baseModel.GetType() == typeof(MeasurementParameterValueInfo))
            {
                var t = DataProvider.Default.GetTranModel<AttributeValueMeasurementParameterInfo, MeasurementParameterValueInfo>(languageInfo.Id, baseModel.ParentId, baseModel.Id);
                return t?.Caption ?? baseModel.Caption;
            }

            if (baseModel.GetType() == typeof(ProfileParameterValueInfo))
            {
                var t = DataProvider.Default.GetTranModel<AttributeValueProfileParametersInfo, ProfileParameterValueInfo>(languageInfo.Id, baseModel.ParentId, baseModel.Id);
                return t?.Caption ?? baseModel.Caption;
            }

            if (baseModel.GetType() == typeof(OptionalParameterValueInfo))
            {
                var t = DataProvider.Default.GetTranModel<AttributeValueOptionalParametersInfo, OptionalParameterValueInfo>(languageInfo.Id, baseModel.ParentId, baseModel.Id);
                return t?.Caption ?? baseModel.Caption;
            }

            if (baseModel.GetType() == typeof(MeasurementResultLimitValueInfo))
            {
                var t = DataProvider.Default.GetTranModel<AttributeValueMeasurementLimitInfo, MeasurementResultLimitValueInfo>(languageInfo.Id, baseModel.ParentId, baseModel.Id);
                return t?.Caption ?? baseModel.Caption;
            }

            if (baseModel.GetType() == typeof(MeasurementResultValueInfo))
            {
                var t = DataProvider.Default.GetTranModel<AttributeValueMeasurementResultInfo, MeasurementResultValueInfo>(languageInfo.Id, baseModel.ParentId, baseModel.Id);
                return t?.Caption ?? baseModel.Caption;
            }

            // Types that match no branch get their untranslated Caption.
            return baseModel.Caption;
        }

        /// <summary>
        /// Expands each simple region into its master region, followed by its child regions. The
        /// child regions are picked by the values the ChildMask yields.
        /// </summary>
        public List<Models.CommonModels.RegionInfo> ConvertSimpleRegionToRegionInfo(List<SimpleRegionInfo> simpleRegions)
        {
            var regionsList = new List<Models.CommonModels.RegionInfo>();

            var masterRegions = DataProvider.Default.GetMasterRegionsDict();
            var dbRegions = DataProvider.Default.GetRegionsDict();

            foreach (var r in simpleRegions)
            {
                // An id missing from the master dictionary is skipped silently, but its children
                // are still looked up. When both are found, the master comes before its children
                // in the output.
                if (masterRegions.ContainsKey(r.Id))
                {
                    regionsList.Add(masterRegions[r.Id]);
                }

                foreach (var t in ((int)r.ChildMask).GetMaskValues())
                {
                    // Child keys join the region Id and a mask value with an underscore. Id 5 with
                    // a yielded value 4 looks up "5_4", and keys absent from dbRegions are
                    // skipped.
                    var key = $"{r.Id}_{t}";
                    if (dbRegions.ContainsKey(key))
                    {
                        regionsList.Add(dbRegions[key]);
                    }
                }
            }

            return regionsList;
        }

        /// <summary>
        /// Settable, so a replacement instance affects every caller that goes through Default.
        /// </summary>
        public static BaseWrapper Default { get; set; } = new BaseWrapper();
    }
}
