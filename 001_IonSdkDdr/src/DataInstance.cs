/*
 * Resolves a model type to a repository type through two static lookup tables. It wraps a newly
 * created repository in an IoLogicService, which loads and caches that model's list. Callers go
 * through the lazily created singleton Instance, then call GetServiceForModel for a model's own
 * records or GetTranslatorServiceForModel for the translation records tied to a model type. Both
 * lookups match the exact generic type argument and create the repository with
 * Activator.CreateInstance, so each mapped repository type needs a public parameterless
 * constructor. An unknown or mismatched type yields null rather than an exception, so callers must
 * check the result.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ddr.Interfaces;
using Ion.Sdk.Ddr.Models.Base;
using Ion.Sdk.Ddr.Models.OptionalParameterModels;
using Ion.Sdk.Ddr.Service;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// Data Instance
    /// </summary>
    public class DataInstance
    {
        /// <summary>
        /// LockerObject
        /// </summary>
        private static readonly object Locker = new object();
        /// <summary>
        /// _instance
        /// </summary>
        private static DataInstance _instance;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static DataInstance Instance
        {
            get
            {
                // The unlocked check keeps every call after the first creation free of locking.
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        // Rechecked under the lock because another thread may have created the
                        // instance while this one waited; without it two instances could be built
                        // and one of them overwritten.
                        if (_instance == null)
                            _instance = new DataInstance();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Maps a model type to the repository that serializes its translation records; only
        /// GetTranslatorServiceForModel reads it. Keys are the ordinary model types such as
        /// MeasurementInfo, not the LanguageTranslationModels types. Several of these repositories,
        /// such as Translation.AreaGroupInfo, are also reachable through RepositoriesByType under
        /// the matching LanguageTranslationModels key. A model needing translations must be listed
        /// here, or its lookup returns null. A duplicate key makes the collection initializer throw
        /// when the class is first used.
        /// </summary>
        protected static readonly Dictionary<Type, Type> TranslatorRepositoriesByType = new Dictionary<Type, Type>
        {
            { typeof(Models.MeasurementModels.MeasurementInfo),typeof(Repositories.Translation.BaseObjectMeasurementsInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultLimitInfo),typeof(Repositories.Translation.ParameterMeasurementLimitInfo)},
            { typeof(Models.StructureObjectsModels.StructureParameterValueInfo),typeof(Repositories.Translation.AttributeValueParametersInfo)},
            { typeof(Models.ProfileModels.ProfileParameterValueInfo),typeof(Repositories.Translation.AttributeValueProfileParametersInfo)},
            { typeof(Models.OptionalParameterModels.OptionalParameterValueInfo),typeof(Repositories.Translation.AttributeValueOptionalParametersInfo)},
            { typeof(Models.MeasurementModels.MeasurementParameterValueInfo),typeof(Repositories.Translation.AttributeValueMeasurementParameterInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultValueInfo),typeof(Repositories.Translation.AttributeValueMeasurementResultInfo)},
            { typeof(Models.StructureObjectsModels.StructureParameterInfo),typeof(Repositories.Translation.ParameterParametersInfo)},
            {typeof(Models.MeasurementModels.MeasurementParameterInfo),typeof(Repositories.Translation.ParameterMeasurementParameterInfo)},
            { typeof(Models.ProfileModels.ProfileParameterInfo),typeof(Repositories.Translation.ParameterProfileParametersInfo)},
            { typeof(Models.OptionalParameterModels.OptionalParameterInfo),typeof(Repositories.Translation.ParameterOptionalParametersInfo)},
            { typeof(Models.CommonModels.LanguageInfo),typeof(Repositories.Translation.LanguageInfo)},
            { typeof(Models.StructureObjectsModels.StructureObjectInfo),typeof(Repositories.Translation.BaseObjectStructureObjectsInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultInfo),typeof(Repositories.Translation.BaseObjectMeasurementResultInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultLimitValueInfo),typeof(Repositories.Translation.AttributeValueMeasurementLimitInfo)},
            { typeof(Models.CommonModels.RegionInfo),typeof(Repositories.Translation.DataBaseRegionsInfo)},
            { typeof(Models.MeasurementModels.MeasurementInspectionInfo),typeof(Repositories.Translation.InspectionsInfo)},
            { typeof(Models.CommonModels.AreaGroupInfo),typeof(Repositories.Translation.AreaGroupInfo)},
        };

        /// <summary>
        /// Maps each model type to the repository for that model's own records; only
        /// GetServiceForModel reads it. The LanguageTranslationModels types are keys here as well,
        /// so translation records can be loaded directly by their own type. RegionInfo,
        /// LanguageInfo and MeasurementInfo appear in both tables but map here to Common or
        /// Measurement repositories, not to the Translation ones used by
        /// TranslatorRepositoriesByType. A duplicate key would make the static initializer throw.
        /// </summary>
        protected static readonly Dictionary<Type, Type> RepositoriesByType = new Dictionary<Type, Type>
        {
            { typeof(Models.CommonModels.RegionInfo),typeof(Repositories.Common.RegionInfo)},
            { typeof(Models.InstrumentModels.InstrumentInfo),typeof(Repositories.Instrument.InstrumentInfo)},
            { typeof(Models.CommonModels.AreaGroupInfo),typeof(Repositories.Common.AreaGroupInfo)},
            { typeof(Models.CommonModels.AxesValueTypeInfo),typeof(Repositories.Common.AxesValueTypeInfo)},
            { typeof(Models.CommonModels.FormulaInfo),typeof(Repositories.Common.FormulaInfo)},
            { typeof(Models.CommonModels.GeneralStatusInfo),typeof(Repositories.Common.GeneralStatusInfo)},
            { typeof(Models.CommonModels.SoGenericGroupInfo),typeof(Repositories.Common.SoGenericGroupInfo)},
            { typeof(Models.CommonModels.SoGenericGroupParametersPosIdx),typeof(Repositories.Common.SoGenericGroupParametersPosIdx)},
            { typeof(Models.CommonModels.GraphValueTypeInfo),typeof(Repositories.Common.GraphValueTypeInfo)},
            { typeof(Models.CommonModels.LanguageInfo),typeof(Repositories.Common.LanguageInfo)},
            { typeof(Models.MeasurementModels.MeasurementParameterInfo),typeof(Repositories.Measurement.MeasurementParameterInfo)},
            { typeof(Models.StructureObjectsModels.StructureParameterValueInfo),typeof(Repositories.StructureObjects.StructureParameterValueInfo)},
            { typeof(Models.CommonModels.ParameterValueTypeInfo),typeof(Repositories.Common.ParameterValueTypeInfo)},
            { typeof(Models.CommonModels.UnitInfo),typeof(Repositories.Common.UnitInfo)},
            { typeof(Models.CommonModels.UnitPrefixInfo),typeof(Repositories.Common.UnitPrefixInfo)},

            { typeof(Models.FuseModels.FuseInfo),typeof(Repositories.Fuse.FuseInfo)},
            { typeof(Models.FuseModels.FuseTypeInfo),typeof(Repositories.Fuse.FuseTypeInfo)},
            { typeof(Models.InstrumentModels.InstrumentVariantInfo),typeof(Repositories.Instrument.InstrumentVariantInfo)},
            { typeof(Models.LanguageTranslationModels.AreaGroupInfo),typeof(Repositories.Translation.AreaGroupInfo)},
            { typeof(Models.LanguageTranslationModels.AttributeValueMeasurementLimitInfo),typeof(Repositories.Translation.AttributeValueMeasurementLimitInfo)},
            { typeof(Models.LanguageTranslationModels.AttributeValueMeasurementParameterInfo),typeof(Repositories.Translation.AttributeValueMeasurementParameterInfo)},
            { typeof(Models.LanguageTranslationModels.AttributeValueMeasurementResultInfo),typeof(Repositories.Translation.AttributeValueMeasurementResultInfo)},
            { typeof(Models.LanguageTranslationModels.AttributeValueParametersInfo),typeof(Repositories.Translation.AttributeValueParametersInfo)},
            { typeof(Models.LanguageTranslationModels.AttributeValueProfileParametersInfo),typeof(Repositories.Translation.AttributeValueProfileParametersInfo)},
            { typeof(Models.LanguageTranslationModels.ObjectMeasurementResultInfo),typeof(Repositories.Translation.BaseObjectMeasurementResultInfo)},
            { typeof(Models.LanguageTranslationModels.ObjectMeasurementsInfo),typeof(Repositories.Translation.BaseObjectMeasurementsInfo)},
            { typeof(Models.LanguageTranslationModels.ObjectStructureObjectsInfo),typeof(Repositories.Translation.BaseObjectStructureObjectsInfo)},
            { typeof(Models.LanguageTranslationModels.DataRegionsInfo),typeof(Repositories.Translation.DataBaseRegionsInfo)},
            { typeof(Models.LanguageTranslationModels.GeneralNamedGroupInfo),typeof(Repositories.Translation.GeneralNamedGroupInfo)},
            { typeof(Models.LanguageTranslationModels.InspectionsInfo),typeof(Repositories.Translation.InspectionsInfo)},
            { typeof(Models.LanguageTranslationModels.LanguageInfo),typeof(Repositories.Translation.LanguageInfo)},
            { typeof(Models.LanguageTranslationModels.ParameterMeasurementLimitInfo),typeof(Repositories.Translation.ParameterMeasurementLimitInfo)},
            { typeof(Models.LanguageTranslationModels.ParameterMeasurementParameterInfo),typeof(Repositories.Translation.ParameterMeasurementParameterInfo)},
            { typeof(Models.LanguageTranslationModels.ParameterParametersInfo),typeof(Repositories.Translation.ParameterParametersInfo)},
            { typeof(Models.LanguageTranslationModels.ParameterProfileParametersInfo),typeof(Repositories.Translation.ParameterProfileParametersInfo)},
            { typeof(Models.LanguageTranslationModels.ReservedDataTypeInfo),typeof(Repositories.Translation.ReservedDataTypeInfo)},
            { typeof(Models.LanguageTranslationModels.ReservedWordInfo),typeof(Repositories.Translation.ReservedWordInfo)},

            { typeof(Models.MeasurementModels.MeasurementGraphInfo),typeof(Repositories.Measurement.MeasurementGraphInfo)},
            { typeof(Models.MeasurementModels.MeasurementGraphStreamAxisInfo),typeof(Repositories.Measurement.MeasurementGraphStreamAxisInfo)},
            { typeof(Models.MeasurementModels.MeasurementGraphStreamInfo),typeof(Repositories.Measurement.MeasurementGraphStreamInfo)},
            { typeof(Models.MeasurementModels.MeasurementInfo),typeof(Repositories.Measurement.MeasurementInfo)},
            { typeof(Models.MeasurementModels.MeasurementInspectionDataTypeInfo),typeof(Repositories.Measurement.MeasurementInspectionDataTypeInfo)},
            { typeof(Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo),typeof(Repositories.Measurement.MeasurementInspectionDataTypePredefinedValueInfo)},
            { typeof(Models.MeasurementModels.MeasurementInspectionInfo),typeof(Repositories.Measurement.MeasurementInspectionInfo)},
            { typeof(Models.MeasurementModels.MeasurementParameterValueInfo),typeof(Repositories.Measurement.MeasurementParameterValueInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultValueInfo),typeof(Repositories.Measurement.MeasurementResultValueInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultInfo),typeof(Repositories.Measurement.MeasurementResultInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultLimitInfo),typeof(Repositories.Measurement.MeasurementResultLimitInfo)},
            { typeof(Models.MeasurementModels.MeasurementResultLimitValueInfo),typeof(Repositories.Measurement.MeasurementResultLimitValueInfo)},

            { typeof(Models.ProfileModels.ProfileParameterInfo),typeof(Repositories.Profile.ProfileParameterInfo)},
            { typeof(Models.ProfileModels.ProfileParameterValueInfo),typeof(Repositories.Profile.ProfileParameterValueInfo)},

            { typeof(Models.StructureObjectsModels.StructureObjectInfo),typeof(Repositories.StructureObjects.StructureObjectInfo)},
            { typeof(Models.StructureObjectsModels.StructureParameterInfo),typeof(Repositories.StructureObjects.StructureParameterInfo)},

            { typeof(Models.CommonModels.VersionInfo),typeof(Repositories.Common.VersionInfo)},
            { typeof(Models.OptionalParameterModels.OptionalParameterInfo),typeof(Repositories.OptionalParameter.OptionalParameterInfo)},
            { typeof(Models.OptionalParameterModels.OptionalParameterValueInfo),typeof(Repositories.OptionalParameter.OptionalParameterValueInfo)},
        };

        /// <summary>
        /// Returns a new service for TModel's own records, or null when TModel is not in
        /// RepositoriesByType or its repository does not implement
        /// IBaseSerialializerRepository&lt;TModel&gt;. Each call builds a new repository and
        /// service, so each returned service has its own empty list and deserializes again on its
        /// first GetList. Callers that want the cached list reused must keep the returned service.
        /// </summary>
        public IIoLogicService<TModel> GetServiceForModel<TModel>()
            where TModel : BaseModel
        {
            Type tmpType = typeof(TModel);
            // Lookup is by exact type, so a subclass of a mapped model is not found and yields
            // null.
            if (RepositoriesByType.ContainsKey(tmpType))
            {
                // The as cast turns a mismatched table entry into null instead of an
                // InvalidCastException, so a repository typed for a different model makes this
                // method return null.
                IBaseSerialializerRepository<TModel> o = Activator.CreateInstance(RepositoriesByType[tmpType]) as IBaseSerialializerRepository<TModel>;
                if (o != null)
                {
                    return new IoLogicService<TModel>(o);
                }
            }
            // Reached for an unmapped type or a failed cast.
            return null;
        }

        /// <summary>
        /// Looks up the repository by T, the model being translated, but types the repository and
        /// service by TTRan, the translation record type. These two are checked against each other
        /// only by the as cast, so a TTRan that the mapped repository does not serialize yields
        /// null. A T with no entry in TranslatorRepositoriesByType also yields null. Each call
        /// returns a fresh service with its own unloaded list.
        /// </summary>
        public IIoLogicService<TTRan> GetTranslatorServiceForModel<T, TTRan>()
            where T : IModel
            where TTRan : TranslationModel
        {
            Type tmpType = typeof(T);
            if (TranslatorRepositoriesByType.ContainsKey(tmpType))
            {
                // For example, T = MeasurementResultInfo selects
                // Translation.BaseObjectMeasurementResultInfo, and the result is non-null only if
                // that repository implements IBaseSerialializerRepository<TTRan> for the TTRan
                // supplied.
                IBaseSerialializerRepository<TTRan> o = Activator.CreateInstance(TranslatorRepositoriesByType[tmpType]) as IBaseSerialializerRepository<TTRan>;
                if (o != null)
                {
                    return new IoLogicService<TTRan>(o);
                }
            }
            return null;
        }
    }
}
