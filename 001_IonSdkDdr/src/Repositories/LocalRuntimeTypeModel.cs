/*
 * Builds one shared protobuf-net type model named "Local" and can write out the .proto schemas it
 * produces. The static constructor creates the model first. It then runs a fixed list of
 * registration calls: seven CommonAddSchema helpers that each receive the BinMdls folder, followed
 * by AddSchema on a new instance of each repository class. SaveSchemas reads Local, which
 * guarantees the static constructor has already run. It asks the model for the schema of each
 * listed model type and hands each text to SaveSchema, which writes it into a Schemas subfolder of
 * the chosen folder.
 */
using Ion.Sdk.Ddr.Repositories.Common;
using ProtoBuf.Meta;
using System.IO;

namespace Ion.Sdk.Ddr.Repositories
{
	public static class LocalRuntimeTypeModel
	{
		/// <summary>
		/// RuntimeTypeModel.Create gives a model separate from protobuf-net's
		/// RuntimeTypeModel.Default, so configuration applied to this one does not show up in the
		/// default model.
		/// </summary>
		public static RuntimeTypeModel Local;

		/// <summary>
		/// Runs once per application domain, before the first access to Local or SaveSchemas, so
		/// the registrations below finish before any outside caller reads Local. If one of them
		/// throws, the type initializer fails and later use of this class raises
		/// TypeInitializationException.
		/// </summary>
		static LocalRuntimeTypeModel()
		{
			// Assigned before any registration call below runs, so Local is already non-null while
			// they execute.
			Local = RuntimeTypeModel.Create("Local");

			// The seven helpers receive the same relative folder that SaveSchemas uses as its
			// default. Wherever a relative path like this is used for file access, it resolves
			// against the process's current working directory, not the executable's folder.
			CommonAddSchema.SimpleRegionsAddSchema(@".\BinMdls\");
			CommonAddSchema.InstrumentPropertieAddSchema(@".\BinMdls\");
			CommonAddSchema.PcPropertieAddSchema(@".\BinMdls\");
			CommonAddSchema.InstrumentSupportAddSchema(@".\BinMdls\");
			CommonAddSchema.ParameterPropertiesAddSchema(@".\BinMdls\");
			CommonAddSchema.MeasurementResultLimitWithComparerAddSchema(@".\BinMdls\");
			CommonAddSchema.StructureObjectParentAddSchema(@".\BinMdls\");

			// The Common. and Translation. prefixes choose between repository classes that share a
			// simple name, such as AreaGroupInfo and LanguageInfo, which exist in both namespaces.
			// Dropping a prefix changes which class is meant. Each instance is created only to
			// call AddSchema and is not kept.
			new Common.AreaGroupInfo().AddSchema();
			new Common.AxesValueTypeInfo().AddSchema();
			new Common.FormulaInfo().AddSchema();
			new Common.GeneralStatusInfo().AddSchema();

			new Common.SoGenericGroupInfo().AddSchema();
			new Common.SoGenericGroupParametersPosIdx().AddSchema();
			new Common.GraphValueTypeInfo().AddSchema();
			new Common.LanguageInfo().AddSchema();
			new Common.ParameterValueTypeInfo().AddSchema();

			new Common.RegionInfo().AddSchema();
			new Common.UnitInfo().AddSchema();
			new Common.UnitPrefixInfo().AddSchema();

			new Fuse.FuseInfo().AddSchema();
			new Fuse.FuseTypeInfo().AddSchema();

			new Instrument.InstrumentInfo().AddSchema();
			new Instrument.InstrumentVariantInfo().AddSchema();

			// The nineteen translation repositories; the two translation repositories for optional
			// parameters are registered separately at the end.
			new Translation.AreaGroupInfo().AddSchema();
			new Translation.AttributeValueMeasurementLimitInfo().AddSchema();
			new Translation.AttributeValueMeasurementParameterInfo().AddSchema();
			new Translation.AttributeValueMeasurementResultInfo().AddSchema();
			new Translation.AttributeValueParametersInfo().AddSchema();
			new Translation.AttributeValueProfileParametersInfo().AddSchema();
			new Translation.BaseObjectMeasurementResultInfo().AddSchema();
			new Translation.BaseObjectMeasurementsInfo().AddSchema();
			new Translation.BaseObjectStructureObjectsInfo().AddSchema();
			new Translation.DataBaseRegionsInfo().AddSchema();
			new Translation.GeneralNamedGroupInfo().AddSchema();
			new Translation.InspectionsInfo().AddSchema();
			new Translation.LanguageInfo().AddSchema();
			new Translation.ParameterMeasurementLimitInfo().AddSchema();
			new Translation.ParameterMeasurementParameterInfo().AddSchema();
			new Translation.ParameterParametersInfo().AddSchema();
			new Translation.ParameterProfileParametersInfo().AddSchema();
			new Translation.ReservedDataTypeInfo().AddSchema();
			new Translation.ReservedWordInfo().AddSchema();

			// Thirteen measurement repositories, listed in the same order as their schemas in
			// SaveSchemas.
			new Measurement.MeasurementGraphInfo().AddSchema();
			new Measurement.MeasurementGraphStreamAxisInfo().AddSchema();
			new Measurement.MeasurementGraphStreamInfo().AddSchema();
			new Measurement.MeasurementInfo().AddSchema();
			new Measurement.MeasurementInspectionDataTypeInfo().AddSchema();
			new Measurement.MeasurementInspectionDataTypePredefinedValueInfo().AddSchema();
			new Measurement.MeasurementInspectionInfo().AddSchema();
			new Measurement.MeasurementParameterInfo().AddSchema();
			new Measurement.MeasurementParameterValueInfo().AddSchema();
			new Measurement.MeasurementResultValueInfo().AddSchema();
			new Measurement.MeasurementResultInfo().AddSchema();
			new Measurement.MeasurementResultLimitInfo().AddSchema();
			new Measurement.MeasurementResultLimitValueInfo().AddSchema();

			new Profile.ProfileParameterInfo().AddSchema();
			new Profile.ProfileParameterValueInfo().AddSchema();

			new StructureObjects.StructureObjectInfo().AddSchema();
			new StructureObjects.StructureParameterInfo().AddSchema();
			new StructureObjects.StructureParameterValueInfo().AddSchema();
			new StructureObjects.SoParameterGroupIndexInfo().AddSchema();

			new Common.VersionInfo().AddSchema();

			// Written as Repositories.OptionalParameter because that names the nested namespace
			// Ion.Sdk.Ddr.Repositories.OptionalParameter, where both classes are declared.
			new Repositories.OptionalParameter.OptionalParameterInfo().AddSchema();
			new Repositories.OptionalParameter.OptionalParameterValueInfo().AddSchema();

			// Two more Translation repositories, registered after the optional-parameter ones.
			// ParameterOptionalParametersInfo maps a model from the OptionalParameterModels
			// namespace even though the repository itself lives in Translation.
			new Repositories.Translation.AttributeValueOptionalParametersInfo().AddSchema();
			new Repositories.Translation.ParameterOptionalParametersInfo().AddSchema();
		}
		/// <summary>
		/// Writes one .schema text per listed model type into folderPath\Schemas, overwriting files
		/// of the same name. Calling it reads Local, which runs the static constructor first, so
		/// all registrations are in place before the first GetSchema call. The writes happen one
		/// after another with no catch, so an I/O failure stops the run and leaves the files
		/// already written on disk. The first seven entries ask for single model types and match,
		/// in order, the seven CommonAddSchema calls in the constructor.
		/// </summary>
		public static void SaveSchemas(string folderPath = @".\BinMdls\")
		{
			//Common
			SaveSchema("SimpleRegionInfo.schema", Local.GetSchema(typeof(Ion.Sdk.Ddr.Models.CommonModels.SimpleRegionInfo)), folderPath);
			SaveSchema("InstrumentProperties.schema", Local.GetSchema(typeof(Ion.Sdk.Ddr.Models.PropertiesModels.InstrumentProperties)), folderPath);
			SaveSchema("PcProperties.schema", Local.GetSchema(typeof(Ion.Sdk.Ddr.Models.PropertiesModels.PcProperties)), folderPath);
			SaveSchema("InstrumentSupportInfo.schema", Local.GetSchema(typeof(Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentSupportInfo)), folderPath);
			SaveSchema("ParameterProperties.schema", Local.GetSchema(typeof(Ion.Sdk.Ddr.Models.PropertiesModels.ParameterProperties)), folderPath);
			SaveSchema("MeasurementResultLimitWithComparerInfo.schema", Local.GetSchema(typeof(Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultLimitWithComparerInfo)), folderPath);
			SaveSchema("StructureObjectParentInfo.schema", Local.GetSchema(typeof(Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureObjectParentInfo)), folderPath);

			//Binary Repositories
			SaveSchema("AreaGroupInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.AreaGroupInfo>)), folderPath);
			// From here on, the schema requested is for List<T> rather than T, so each file
			// describes a list of that model type.
			SaveSchema("AxesValueTypeInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.AxesValueTypeInfo>)), folderPath);
			SaveSchema("FormulaInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.FormulaInfo>)), folderPath);
			SaveSchema("GeneralStatusInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.GeneralStatusInfo>)), folderPath);
			SaveSchema("GraphValueTypeInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.GraphValueTypeInfo>)), folderPath);
			SaveSchema("LanguageInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.LanguageInfo>)), folderPath);
			SaveSchema("ParameterValueTypeInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.ParameterValueTypeInfo>)), folderPath);
			SaveSchema("RegionInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.RegionInfo>)), folderPath);
			SaveSchema("UnitInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.UnitInfo>)), folderPath);
			SaveSchema("UnitPrefixInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.UnitPrefixInfo>)), folderPath);

			SaveSchema("FuseInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.FuseModels.FuseInfo>)), folderPath);
			SaveSchema("FuseTypeInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.FuseModels.FuseTypeInfo>)), folderPath);

			SaveSchema("InstrumentInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentInfo>)), folderPath);
			SaveSchema("InstrumentVariantInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentVariantInfo>)), folderPath);

			// The translation AreaGroupInfo is written under its own file name, so it does not
			// replace the Common one above.
			SaveSchema("TranslationAreaGroupInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.AreaGroupInfo>)), folderPath);
			// Translation models whose simple names do not clash with an earlier entry keep the
			// plain type name plus .schema. AreaGroupInfo and LanguageInfo were the two that
			// needed a prefix.
			SaveSchema("AttributeValueMeasurementLimitInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueMeasurementLimitInfo>)), folderPath);
			SaveSchema("AttributeValueMeasurementParameterInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueMeasurementParameterInfo>)), folderPath);
			SaveSchema("AttributeValueParametersInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueParametersInfo>)), folderPath);
			SaveSchema("AttributeValueProfileParametersInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.AttributeValueProfileParametersInfo>)), folderPath);
			// File names follow the model type, not the repository class.
			// ObjectMeasurementResultInfo is the model behind BaseObjectMeasurementResultInfo, and
			// DataRegionsInfo below is the model behind DataBaseRegionsInfo.
			SaveSchema("ObjectMeasurementResultInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ObjectMeasurementResultInfo>)), folderPath);
			SaveSchema("ObjectMeasurementsInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ObjectMeasurementsInfo>)), folderPath);
			SaveSchema("ObjectStructureObjectsInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ObjectStructureObjectsInfo>)), folderPath);
			SaveSchema("DataRegionsInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.DataRegionsInfo>)), folderPath);
			SaveSchema("GeneralNamedGroupInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.GeneralNamedGroupInfo>)), folderPath);
			SaveSchema("InspectionsInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.InspectionsInfo>)), folderPath);
			// The translation LanguageInfo is also written under its own file name, so it does not
			// replace the Common one above.
			SaveSchema("TranslationLanguageInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.LanguageInfo>)), folderPath);
			SaveSchema("ParameterMeasurementLimitInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ParameterMeasurementLimitInfo>)), folderPath);
			SaveSchema("ParameterMeasurementParameterInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ParameterMeasurementParameterInfo>)), folderPath);
			SaveSchema("ParameterParametersInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ParameterParametersInfo>)), folderPath);
			SaveSchema("ParameterProfileParametersInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ParameterProfileParametersInfo>)), folderPath);
			SaveSchema("ReservedDataTypeInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ReservedDataTypeInfo>)), folderPath);
			SaveSchema("ReservedWordInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.LanguageTranslationModels.ReservedWordInfo>)), folderPath);

			// The thirteen measurement schemas, in the same order as their registrations in the
			// constructor.
			SaveSchema("MeasurementGraphInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementGraphInfo>)), folderPath);
			SaveSchema("MeasurementGraphStreamAxisInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementGraphStreamAxisInfo>)), folderPath);
			SaveSchema("MeasurementGraphStreamInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementGraphStreamInfo>)), folderPath);
			SaveSchema("MeasurementInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInfo>)), folderPath);
			SaveSchema("MeasurementInspectionDataTypeInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypeInfo>)), folderPath);
			SaveSchema("MeasurementInspectionDataTypePredefinedValueInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo>)), folderPath);
			SaveSchema("MeasurementInspectionInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionInfo>)), folderPath);
			SaveSchema("MeasurementParameterInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementParameterInfo>)), folderPath);
			SaveSchema("MeasurementParameterValueInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementParameterValueInfo>)), folderPath);
			SaveSchema("MeasurementResultValueInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultValueInfo>)), folderPath);
			SaveSchema("MeasurementResultInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultInfo>)), folderPath);
			SaveSchema("MeasurementResultLimitInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultLimitInfo>)), folderPath);
			SaveSchema("MeasurementResultLimitValueInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultLimitValueInfo>)), folderPath);

			// Profile and structure-object schemas; as elsewhere, each file name is the model type
			// name plus .schema.
			SaveSchema("ProfileParameterInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.ProfileModels.ProfileParameterInfo>)), folderPath);
			SaveSchema("ProfileParameterValueInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.ProfileModels.ProfileParameterValueInfo>)), folderPath);

			SaveSchema("StructureObjectInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureObjectInfo>)), folderPath);
			SaveSchema("StructureParameterInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureParameterInfo>)), folderPath);
			SaveSchema("StructureParameterValueInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureParameterValueInfo>)), folderPath);

			// Common.VersionInfo is written last, matching its late place among the registrations.
			SaveSchema("VersionInfo.schema", Local.GetSchema(typeof(System.Collections.Generic.List<Ion.Sdk.Ddr.Models.CommonModels.VersionInfo>)), folderPath);
		}
		/// <summary>
		/// Writes one schema text to folderPath\Schemas\schemaFileName. For example, with the
		/// default folder, Path.Combine(".\BinMdls\", "Schemas") gives .\BinMdls\Schemas, and the
		/// VersionInfo entry lands at .\BinMdls\Schemas\VersionInfo.schema.
		/// </summary>
		private static void SaveSchema(string schemaFileName, string schemaContent, string folderPath = @".\BinMdls\")
		{
			string folderName = "Schemas";
			string schemaFolder = Path.Combine(folderPath, folderName);

			// Directory.CreateDirectory also creates missing parent folders, so BinMdls does not
			// have to exist beforehand.
			if (!Directory.Exists(schemaFolder))
				Directory.CreateDirectory(schemaFolder);

			// File.WriteAllText replaces any existing file with that name and writes UTF-8 without
			// a byte order mark; an empty schema string still produces an empty file.
			File.WriteAllText(Path.Combine(schemaFolder, schemaFileName), schemaContent);
		}
	}
}
