/*
 * Picks and loads a data backend once, on first use of the class, then exposes catalogue lists
 * read from it. The static constructor probes the directory holding this assembly for a resources
 * assembly first and an interop assembly second, and sets the matching process-wide default from
 * the first one it finds. Each list property asks DataProvider.Default for raw model objects of
 * one type and passes them through BaseWrapper.Default to get the public wrapper types. The nested
 * Measurement class lets callers pick one of the measurement lists by a type argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Ion.Sdk.Ddr;

public static class DataDisplayInfos
{
    /// <summary>
    /// Runs once, before the first access to any static member of the class, so every list property
    /// below sees whatever backend was chosen here. If neither assembly file is present, nothing is
    /// assigned and the defaults stay as they were.
    /// </summary>
    static DataDisplayInfos()
    {
        // A host that assigns BinaryStore.Default before touching this class skips all file
        // probing, and no DataProvider is set here either.
        if (BinaryStore.Default != null)
            return;

        // CodeBase is a file URI; LocalPath turns it into a file-system path, and GetDirectoryName
        // gives its folder, or null when the path has no parent.
        string? directory = Path.GetDirectoryName(new Uri(typeof(DataDisplayInfos).Assembly.CodeBase).LocalPath);
        if (string.IsNullOrEmpty(directory))
            return;

        // The resources assembly takes precedence: when it exists, the interop assembly is never
        // looked at, even if both files are present.
        string assemblyPath = Path.Combine(directory, "Ion.Sdk.DdrResources.dll");
        if (File.Exists(assemblyPath))
        {
            CreateInstanceBinaryStore(assemblyPath);
            return;
        }

        // Fallback only: reached just when the resources assembly file is absent.
        assemblyPath = Path.Combine(directory, "InterLayer.dll");
        if (!File.Exists(assemblyPath))
            return;

        CreateInstanceDataProvider(assemblyPath);
    }

    /// <summary>
    /// Sets DataProvider.Default from the named type in the given assembly, or leaves it unchanged
    /// when that type isn't found.
    /// </summary>
    private static void CreateInstanceDataProvider(string assemblyLocation)
    {
        // Assembly.CreateInstance returns null when no type with this full name exists in the
        // loaded assembly, which the check below relies on.
        object? instance = Assembly.LoadFile(assemblyLocation).CreateInstance("InterLayer.DdrLoader.InterLayerDataProvider");
        // The first instance only supplies the runtime type; a second object of that type is built
        // and assigned. The cast throws InvalidCastException if the type does not derive from
        // DataProvider.
        if (instance != null)
            DataProvider.Default = (DataProvider)Activator.CreateInstance(instance.GetType());
    }

    /// <summary>
    /// Same pattern as CreateInstanceDataProvider, but for the BinaryStore type in the resources
    /// assembly.
    /// </summary>
    private static void CreateInstanceBinaryStore(string assemblyLocation)
    {
        object? instance = Assembly.LoadFile(assemblyLocation).CreateInstance("Ion.Sdk.DdrResources.BinaryStore");
        // The second object is the one stored as BinaryStore.Default; a type not deriving from
        // BinaryStore makes the cast throw.
        if (instance != null)
            BinaryStore.Default = (BinaryStore)Activator.CreateInstance(instance.GetType());
    }

    /// <summary>
    /// Expression-bodied, so each read calls GetList and the wrapper again; results are not cached,
    /// and two reads may return different object sets if the provider's data changes. The same
    /// holds for every list property below.
    /// </summary>
    public static IEnumerable<LanguageInfo> LanguageInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<LanguageInfo, Ion.Sdk.Ddr.Models.CommonModels.LanguageInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.LanguageInfo>());
    public static IEnumerable<RegionInfo> RegionInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<RegionInfo, Ion.Sdk.Ddr.Models.CommonModels.RegionInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.RegionInfo>());
    public static IEnumerable<AreaGroupInfo> AreaGroupInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<AreaGroupInfo, Ion.Sdk.Ddr.Models.CommonModels.AreaGroupInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.AreaGroupInfo>());
    public static IEnumerable<GeneralStatusInfo> GeneralStatusesInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<GeneralStatusInfo, Ion.Sdk.Ddr.Models.CommonModels.GeneralStatusInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.GeneralStatusInfo>());
    public static IEnumerable<InstrumentVariantInfo> InstrumentVariantInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<InstrumentVariantInfo, Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentVariantInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentVariantInfo>());
    public static IEnumerable<InstrumentInfo> InstrumentInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<InstrumentInfo, Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.InstrumentModels.InstrumentInfo>());
    public static IEnumerable<ParameterValueTypeInfo> ParameterValueTypeInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<ParameterValueTypeInfo, Ion.Sdk.Ddr.Models.CommonModels.ParameterValueTypeInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.ParameterValueTypeInfo>());

    public static IEnumerable<GraphValueTypeInfo> GraphValueTypeInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<GraphValueTypeInfo, Ion.Sdk.Ddr.Models.CommonModels.GraphValueTypeInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.GraphValueTypeInfo>());

    public static IEnumerable<AxesValueTypeInfo> AxesValueTypeInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<AxesValueTypeInfo, Ion.Sdk.Ddr.Models.CommonModels.AxesValueTypeInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.AxesValueTypeInfo>());

    public static IEnumerable<UnitInfo> UnitInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<UnitInfo, Ion.Sdk.Ddr.Models.CommonModels.UnitInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.UnitInfo>());

    public static IEnumerable<UnitPrefixInfo> UnitPrefixInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<UnitPrefixInfo, Ion.Sdk.Ddr.Models.CommonModels.UnitPrefixInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.UnitPrefixInfo>());

    /// <summary>
    /// Uses the parameter-specific converter, which takes only the source model type and always
    /// yields ParameterInfo, so structure parameters share one public type with measurement
    /// parameters.
    /// </summary>
    public static IEnumerable<ParameterInfo> ParameterInfoList =>
        BaseWrapper.Default.ConvertListToWrappedParameterInfo<Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureParameterInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureParameterInfo>());

    public static IEnumerable<StructureObjectInfo> StructureObjectInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<StructureObjectInfo, Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureObjectInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.StructureObjectsModels.StructureObjectInfo>());

    public static IEnumerable<ProfileParameterInfo> ProfileParameterInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<ProfileParameterInfo, Ion.Sdk.Ddr.Models.ProfileModels.ProfileParameterInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.ProfileModels.ProfileParameterInfo>());

    public static IEnumerable<OptionalParameterInfo> OptionalParameterInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<OptionalParameterInfo, Ion.Sdk.Ddr.Models.OptionalParameterModels.OptionalParameterInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.OptionalParameterModels.OptionalParameterInfo>());

    /// <summary>
    /// Returns the same public ParameterInfo type as ParameterInfoList, but built from measurement
    /// parameter models; Measurement.GetList&lt;ParameterInfo&gt;() resolves to this list, not to
    /// ParameterInfoList.
    /// </summary>
    public static IEnumerable<ParameterInfo> MeasurementParameterInfoList =>
        BaseWrapper.Default.ConvertListToWrappedParameterInfo<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementParameterInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementParameterInfo>());

    public static IEnumerable<MeasurementResultLimitInfo> MeasurementResultLimitInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementResultLimitInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultLimitInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultLimitInfo>());

    public static IEnumerable<MeasurementResultInfo> MeasurementResultInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementResultInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementResultInfo>());

    public static IEnumerable<MeasurementGraphStreamInfo> MeasurementGraphStreamInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementGraphStreamInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementGraphStreamInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementGraphStreamInfo>());

    public static IEnumerable<MeasurementGraphInfo> MeasurementGraphInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementGraphInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementGraphInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementGraphInfo>());

    public static IEnumerable<MeasurementInfo> MeasurementInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInfo>());

    public static IEnumerable<MeasurementInspectionDataTypePredefinedValueInfo> MeasurementInspectionDataTypePredefinedValueInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementInspectionDataTypePredefinedValueInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo>());

    public static IEnumerable<MeasurementInspectionDataTypeInfo> MeasurementInspectionDataTypeInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementInspectionDataTypeInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypeInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionDataTypeInfo>());

    public static IEnumerable<MeasurementInspectionInfo> MeasurementInspectionInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<MeasurementInspectionInfo, Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.MeasurementModels.MeasurementInspectionInfo>());


    /// <summary>
    /// Wraps to the concrete FuseTypeInfo but is exposed as IEnumerable&lt;IFuseTypeInfo&gt;, which
    /// IEnumerable's covariance allows for reference types implementing the interface; FuseInfoList
    /// below does the same.
    /// </summary>
    public static IEnumerable<IFuseTypeInfo> FuseTypeInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<FuseTypeInfo, Ion.Sdk.Ddr.Models.FuseModels.FuseTypeInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.FuseModels.FuseTypeInfo>());

    public static IEnumerable<SoGenericGroupInfo> SoGenericGroupInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<SoGenericGroupInfo, Ion.Sdk.Ddr.Models.CommonModels.SoGenericGroupInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.SoGenericGroupInfo>());

    public static IEnumerable<SoGenericGroupParametersPosIdx> SoGenericGroupParametersPosIdxList =>
        BaseWrapper.Default.ConvertListToWrapped<SoGenericGroupParametersPosIdx, Ion.Sdk.Ddr.Models.CommonModels.SoGenericGroupParametersPosIdx>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.SoGenericGroupParametersPosIdx>());

    public static IEnumerable<IFuseInfo> FuseInfoList =>
        BaseWrapper.Default.ConvertListToWrapped<FuseInfo, Ion.Sdk.Ddr.Models.FuseModels.FuseInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.FuseModels.FuseInfo>());

    /// <summary>
    /// Takes only the first version entry; First throws InvalidOperationException when the provider
    /// returns no version rows.
    /// </summary>
    public static string VersionInfo =>
        BaseWrapper.Default.ConvertListToWrapped<VersionInfo, Ion.Sdk.Ddr.Models.CommonModels.VersionInfo>(DataProvider.Default.GetList<Ion.Sdk.Ddr.Models.CommonModels.VersionInfo>())
            .First().Version;


    /// <summary>
    /// Gives typed access to the measurement lists only; any other type argument is not registered.
    /// </summary>
    public static class Measurement
    {
        /// <summary>
        /// Looks up the delegate for TInfo, runs it to build the list fresh, and keeps only
        /// elements of type TInfo. A type with no entry, such as LanguageInfo, throws
        /// KeyNotFoundException.
        /// </summary>
        public static IEnumerable<TInfo> GetList<TInfo>()
        {
            return InfoListByType[typeof(TInfo)]()
                .OfType<TInfo>();
        }

        /// <summary>
        /// Values are delegates rather than lists, so no provider call happens when the dictionary
        /// is built; each GetList call reads the outer property again. Keys are exact types, so a
        /// base or derived type of a listed key does not match.
        /// </summary>
        private static readonly Dictionary<Type, Func<IEnumerable>> InfoListByType = new()
        {
            {
                typeof(ParameterInfo), ()
                    => MeasurementParameterInfoList
            },
            {
                typeof(MeasurementResultLimitInfo), ()
                    => MeasurementResultLimitInfoList
            },
            {
                typeof(MeasurementResultInfo), ()
                    => MeasurementResultInfoList
            },
            {
                typeof(MeasurementGraphStreamInfo), ()
                    => MeasurementGraphStreamInfoList
            },
            {
                typeof(MeasurementGraphInfo), ()
                    => MeasurementGraphInfoList
            },
            {
                typeof(MeasurementInfo), ()
                    => MeasurementInfoList
            },
            {
                typeof(MeasurementInspectionDataTypePredefinedValueInfo), ()
                    => MeasurementInspectionDataTypePredefinedValueInfoList
            },
            {
                typeof(MeasurementInspectionDataTypeInfo), ()
                    => MeasurementInspectionDataTypeInfoList
            },
            {
                typeof(MeasurementInspectionInfo), ()
                    => MeasurementInspectionInfoList
            },
        };
    }
}
