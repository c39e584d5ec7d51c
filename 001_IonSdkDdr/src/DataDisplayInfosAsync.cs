/*
 * Answers catalogue queries from the static lists of DataDisplayInfos and wraps each answer in an
 * already completed task. Every method runs its LINQ query on the caller's thread at the moment of
 * the call and hands the result to Task.FromResult, so awaiting it never suspends. Single lookups
 * take the first match in list order. List lookups filter, then copy with ToList, so each call
 * returns a new list whose rows keep catalogue order. GetVersionInfo alone reads
 * DataProvider.Default, after forcing the static constructor of DataDisplayInfos to run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Ddr;

/// <summary>
/// Task-returning lookups over the catalogue lists of <see cref="DataDisplayInfos"/>: by id, ids, name, names, or all.
/// An unknown id or name gives null; list lookups leave unknown ids and names out.
/// </summary>
public static class DataDisplayInfosAsync
{
    #region Fuses
    /// <summary>
    /// FirstOrDefault scans in list order, so if two rows share an id only the first is ever
    /// returned.
    /// </summary>
    public static Task<IFuseTypeInfo> GetFuseTypeInfoById(int id) => Task.FromResult<IFuseTypeInfo>(DataDisplayInfos.FuseTypeInfoList.FirstOrDefault(x => x.Id == id));
    /// <summary>
    /// The result follows FuseTypeInfoList order, not the order of ids, and a repeated id does not
    /// repeat a row. Each row is checked against the whole ids list. ids must not be null whenever
    /// the list has rows.
    /// </summary>
    public static Task<IEnumerable<IFuseTypeInfo>> GetFuseTypeInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IFuseTypeInfo>>(DataDisplayInfos.FuseTypeInfoList.Where(x => ids.Contains(x.Id)).ToList());
    /// <summary>
    /// ToList makes a new list on each call, so adding to or removing from the result leaves
    /// FuseTypeInfoList unchanged; the rows themselves are the same objects.
    /// </summary>
    public static Task<IEnumerable<IFuseTypeInfo>> GetAllFuseTypeInfos() => Task.FromResult<IEnumerable<IFuseTypeInfo>>(DataDisplayInfos.FuseTypeInfoList.ToList());
    /// <summary>
    /// Matches on each fuse's FuseType.Id rather than on a stored id field, so every fuse in the
    /// list needs its FuseType set. With the generated catalogue, 1 selects "gG 16 A" and "gG 20
    /// A".
    /// </summary>
    public static Task<IEnumerable<IFuseInfo>> GetFuseInfoListByFuseTypeId(int fuseTypeId) => Task.FromResult<IEnumerable<IFuseInfo>>(DataDisplayInfos.FuseInfoList.Where(x => x.FuseType.Id == fuseTypeId).ToList());
    #endregion

    #region Units
    /// <summary>
    /// Id -1 is a real row in the generated catalogue ("None"), so it returns that row and not
    /// null.
    /// </summary>
    public static Task<IUnitInfo> GetUnitInfoById(int id) => Task.FromResult<IUnitInfo>(DataDisplayInfos.UnitInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IUnitInfo>> GetUnitInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IUnitInfo>>(DataDisplayInfos.UnitInfoList.Where(x => ids.Contains(x.Id)).ToList());
    /// <summary>
    /// Uses string ==, which is ordinal and case-sensitive, and compares Name only: "Ohm" finds
    /// unit 3, while "ohm" or its display text "Ω" find nothing.
    /// </summary>
    public static Task<IUnitInfo> GetUnitInfoByName(string name) => Task.FromResult<IUnitInfo>(DataDisplayInfos.UnitInfoList.FirstOrDefault(x => x.Name == name));
    /// <summary>
    /// Called with no names, names is an empty array and the result is an empty list.
    /// </summary>
    public static Task<IEnumerable<IUnitInfo>> GetUnitInfoListByNames(params string[] names) => Task.FromResult<IEnumerable<IUnitInfo>>(DataDisplayInfos.UnitInfoList.Where(x => names.Contains(x.Name)).ToList());
    public static Task<IEnumerable<IUnitInfo>> GetAllUnitInfos() => Task.FromResult<IEnumerable<IUnitInfo>>(DataDisplayInfos.UnitInfoList.ToList());
    #endregion

    #region UnitPrefixes
    /// <summary>
    /// As with units, -1 is the "None" prefix row with factor 1, not a miss.
    /// </summary>
    public static Task<IUnitPrefixInfo> GetUnitPrefixInfoById(int id) => Task.FromResult<IUnitPrefixInfo>(DataDisplayInfos.UnitPrefixInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IUnitPrefixInfo>> GetUnitPrefixInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IUnitPrefixInfo>>(DataDisplayInfos.UnitPrefixInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IUnitPrefixInfo>> GetAllUnitPrefixInfos() => Task.FromResult<IEnumerable<IUnitPrefixInfo>>(DataDisplayInfos.UnitPrefixInfoList.ToList());
    #endregion

    #region StructureObjects
    /// <summary>
    /// Searches StructureObjectInfoList; in the generated catalogue, 11 is the distribution board.
    /// </summary>
    public static Task<IStructureObjectInfo> GetStructureObjectInfoById(int id) => Task.FromResult<IStructureObjectInfo>(DataDisplayInfos.StructureObjectInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IStructureObjectInfo>> GetStructureObjectInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IStructureObjectInfo>>(DataDisplayInfos.StructureObjectInfoList.Where(x => ids.Contains(x.Id)).ToList());
    /// <summary>
    /// Matches Name exactly, for example "Distribution board".
    /// </summary>
    public static Task<IStructureObjectInfo> GetStructureObjectInfoByName(string name) => Task.FromResult<IStructureObjectInfo>(DataDisplayInfos.StructureObjectInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<IStructureObjectInfo>> GetStructureObjectInfoListByNames(params string[] names) => Task.FromResult<IEnumerable<IStructureObjectInfo>>(DataDisplayInfos.StructureObjectInfoList.Where(x => names.Contains(x.Name)).ToList());
    public static Task<IEnumerable<IStructureObjectInfo>> GetAllStructureObjectInfos() => Task.FromResult<IEnumerable<IStructureObjectInfo>>(DataDisplayInfos.StructureObjectInfoList.ToList());
    #endregion

    #region StructureParameters
    /// <summary>
    /// Searches DataDisplayInfos.ParameterInfoList only. Measurement parameters live in
    /// MeasurementParameterInfoList and are found through the MeasurementParameters lookups.
    /// </summary>
    public static Task<IParameterInfo> GetStructureParameterInfoById(int id) => Task.FromResult<IParameterInfo>(DataDisplayInfos.ParameterInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IParameterInfo>> GetStructureParameterInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IParameterInfo>>(DataDisplayInfos.ParameterInfoList.Where(x => ids.Contains(x.Id)).ToList());
    /// <summary>
    /// Exact, case-sensitive match on Name, so "Earthing system" matches but its KeyStringName
    /// "EarthingSystem" does not.
    /// </summary>
    public static Task<IParameterInfo> GetStructureParameterInfoByName(string name) => Task.FromResult<IParameterInfo>(DataDisplayInfos.ParameterInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<IParameterInfo>> GetStructureParameterInfoListByNames(params string[] names) => Task.FromResult<IEnumerable<IParameterInfo>>(DataDisplayInfos.ParameterInfoList.Where(x => names.Contains(x.Name)).ToList());
    public static Task<IEnumerable<IParameterInfo>> GetAllStructureParameterInfos() => Task.FromResult<IEnumerable<IParameterInfo>>(DataDisplayInfos.ParameterInfoList.ToList());
    #endregion

    #region Languages
    /// <summary>
    /// Returns the concrete LanguageInfo type. In the generated catalogue, 0 is English, 1 is
    /// German, and -1 has no row, so it gives null.
    /// </summary>
    public static Task<LanguageInfo> GetLanguageInfoById(int id) => Task.FromResult<LanguageInfo>(DataDisplayInfos.LanguageInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<LanguageInfo>> GetLanguageInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<LanguageInfo>>(DataDisplayInfos.LanguageInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<LanguageInfo> GetLanguageInfoByName(string name) => Task.FromResult<LanguageInfo>(DataDisplayInfos.LanguageInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<LanguageInfo>> GetLanguageInfoListByNames(params string[] names) => Task.FromResult<IEnumerable<LanguageInfo>>(DataDisplayInfos.LanguageInfoList.Where(x => names.Contains(x.Name)).ToList());
    public static Task<IEnumerable<LanguageInfo>> GetAllLanguageInfos() => Task.FromResult<IEnumerable<LanguageInfo>>(DataDisplayInfos.LanguageInfoList.ToList());
    #endregion

    #region Regions
    /// <summary>
    /// Region ids are not unique in the generated catalogue: Europe and the PV modules child both
    /// have Id 1. This returns whichever comes first in RegionInfoList.
    /// </summary>
    public static Task<IRegionInfo> GetRegionInfoById(int id) => Task.FromResult<IRegionInfo>(DataDisplayInfos.RegionInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IRegionInfo>> GetRegionInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IRegionInfo>>(DataDisplayInfos.RegionInfoList.Where(x => ids.Contains(x.Id)).ToList());
    /// <summary>
    /// Names repeat between masters and their children ("Appliances", "All", "PV modules"), so a
    /// name lookup yields only the first such row in list order.
    /// </summary>
    public static Task<IRegionInfo> GetRegionInfoByName(string name) => Task.FromResult<IRegionInfo>(DataDisplayInfos.RegionInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<IRegionInfo>> GetRegionInfoListByNames(params string[] names) => Task.FromResult<IEnumerable<IRegionInfo>>(DataDisplayInfos.RegionInfoList.Where(x => names.Contains(x.Name)).ToList());
    public static Task<IEnumerable<IRegionInfo>> GetAllRegionInfos() => Task.FromResult<IEnumerable<IRegionInfo>>(DataDisplayInfos.RegionInfoList.ToList());
    /// <summary>
    /// Filters on MasterRegionInfoId. With the generated catalogue, 1 gives Germany and Austria, 2
    /// gives USA, and 10000 gives the PV modules child, whose own Id is 1.
    /// </summary>
    public static Task<IEnumerable<IRegionInfo>> GetChildRegionInfos(int regionId) => Task.FromResult<IEnumerable<IRegionInfo>>(DataDisplayInfos.RegionInfoList.Where(x => x.MasterRegionInfoId == regionId).ToList());
    #endregion

    #region GeneralStatuses
    /// <summary>
    /// The generated ids equal the GeneralStatus ints, so (int)GeneralStatus.Fail finds the Fail
    /// row.
    /// </summary>
    public static Task<IGeneralStatusInfo> GetGeneralStatusInfoById(int id) => Task.FromResult<IGeneralStatusInfo>(DataDisplayInfos.GeneralStatusesInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IGeneralStatusInfo>> GetGeneralStatusInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IGeneralStatusInfo>>(DataDisplayInfos.GeneralStatusesInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IGeneralStatusInfo>> GetAllGeneralStatusInfos() => Task.FromResult<IEnumerable<IGeneralStatusInfo>>(DataDisplayInfos.GeneralStatusesInfoList.ToList());
    #endregion

    #region AreaGroups
    /// <summary>
    /// Area group 1 is the one both generated measurements list.
    /// </summary>
    public static Task<IAreaGroupInfo> GetAreaGroupInfoById(int id) => Task.FromResult<IAreaGroupInfo>(DataDisplayInfos.AreaGroupInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IAreaGroupInfo>> GetAreaGroupInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IAreaGroupInfo>>(DataDisplayInfos.AreaGroupInfoList.Where(x => ids.Contains(x.Id)).ToList());
    /// <summary>
    /// Exact, case-sensitive match on Name.
    /// </summary>
    public static Task<IAreaGroupInfo> GetAreaGroupInfoByName(string name) => Task.FromResult<IAreaGroupInfo>(DataDisplayInfos.AreaGroupInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<IAreaGroupInfo>> GetAllAreaGroupInfos() => Task.FromResult<IEnumerable<IAreaGroupInfo>>(DataDisplayInfos.AreaGroupInfoList.ToList());
    #endregion

    #region Instruments
    /// <summary>
    /// Returns the concrete InstrumentInfo type rather than an interface.
    /// </summary>
    public static Task<InstrumentInfo> InstrumentGetById(int id) => Task.FromResult<InstrumentInfo>(DataDisplayInfos.InstrumentInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<InstrumentInfo>> GetInstrumentInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<InstrumentInfo>>(DataDisplayInfos.InstrumentInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<InstrumentInfo>> GetAllInstrumentInfos() => Task.FromResult<IEnumerable<InstrumentInfo>>(DataDisplayInfos.InstrumentInfoList.ToList());
    #endregion

    #region InstrumentVariants
    /// <summary>
    /// Returns the concrete InstrumentVariantInfo type. Ids 3 and 4 are the variants placed in
    /// regions 5000 and 2000.
    /// </summary>
    public static Task<InstrumentVariantInfo> InstrumentVariantGetById(int id) => Task.FromResult<InstrumentVariantInfo>(DataDisplayInfos.InstrumentVariantInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<InstrumentVariantInfo>> GetInstrumentVariantInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<InstrumentVariantInfo>>(DataDisplayInfos.InstrumentVariantInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<InstrumentVariantInfo>> GetAllInstrumentVariantInfos() => Task.FromResult<IEnumerable<InstrumentVariantInfo>>(DataDisplayInfos.InstrumentVariantInfoList.ToList());
    #endregion

    #region MeasurementParameters
    /// <summary>
    /// Searches MeasurementParameterInfoList; for example, 108 gives the fuse type list parameter.
    /// </summary>
    public static Task<IParameterInfo> GetMeasurementParameterInfoById(int id) => Task.FromResult<IParameterInfo>(DataDisplayInfos.MeasurementParameterInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IParameterInfo>> GetMeasurementParameterInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IParameterInfo>>(DataDisplayInfos.MeasurementParameterInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IParameterInfo>> GetAllMeasurementParameterInfos() => Task.FromResult<IEnumerable<IParameterInfo>>(DataDisplayInfos.MeasurementParameterInfoList.ToList());
    #endregion

    #region ValueTypes
    /// <summary>
    /// In the generated catalogue, 6 is Number, 9 is Fuse and 47 is Key values; any other id gives
    /// null.
    /// </summary>
    public static Task<IParameterValueTypeInfo> GetParameterValueTypeById(int id) => Task.FromResult<IParameterValueTypeInfo>(DataDisplayInfos.ParameterValueTypeInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IParameterValueTypeInfo>> GetParameterValueTypeInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IParameterValueTypeInfo>>(DataDisplayInfos.ParameterValueTypeInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IParameterValueTypeInfo>> GetAllParameterValueTypeInfos() => Task.FromResult<IEnumerable<IParameterValueTypeInfo>>(DataDisplayInfos.ParameterValueTypeInfoList.ToList());
    #endregion

    #region ResultLimits
    /// <summary>
    /// Limit 13 is the Germany-only fuse limit; limit 14 covers Europe.
    /// </summary>
    public static Task<IMeasurementResultLimitInfo> GetMeasurementResultLimitInfoById(int id) => Task.FromResult<IMeasurementResultLimitInfo>(DataDisplayInfos.MeasurementResultLimitInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IMeasurementResultLimitInfo>> GetMeasurementResultLimitInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IMeasurementResultLimitInfo>>(DataDisplayInfos.MeasurementResultLimitInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IMeasurementResultLimitInfo>> GetAllMeasurementResultLimitInfos() => Task.FromResult<IEnumerable<IMeasurementResultLimitInfo>>(DataDisplayInfos.MeasurementResultLimitInfoList.ToList());
    #endregion

    #region Results
    /// <summary>
    /// Searches MeasurementResultInfoList, which holds Zs, Ik and U in the generated catalogue.
    /// </summary>
    public static Task<IMeasurementResultInfo> GetMeasurementResultInfoById(int id) => Task.FromResult<IMeasurementResultInfo>(DataDisplayInfos.MeasurementResultInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IMeasurementResultInfo>> GetMeasurementResultInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IMeasurementResultInfo>>(DataDisplayInfos.MeasurementResultInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IMeasurementResultInfo>> GetAllMeasurementResultInfos() => Task.FromResult<IEnumerable<IMeasurementResultInfo>>(DataDisplayInfos.MeasurementResultInfoList.ToList());
    #endregion

    #region GraphStreams
    /// <summary>
    /// Returns the concrete stream type rather than an interface.
    /// </summary>
    public static Task<MeasurementGraphStreamInfo> GetMeasurementGraphStreamInfoById(int id) => Task.FromResult<MeasurementGraphStreamInfo>(DataDisplayInfos.MeasurementGraphStreamInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<MeasurementGraphStreamInfo>> GetMeasurementGraphStreamInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<MeasurementGraphStreamInfo>>(DataDisplayInfos.MeasurementGraphStreamInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<MeasurementGraphStreamInfo> GetMeasurementGraphStreamInfoByName(string name) => Task.FromResult<MeasurementGraphStreamInfo>(DataDisplayInfos.MeasurementGraphStreamInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<MeasurementGraphStreamInfo>> GetAllMeasurementGraphStreamInfos() => Task.FromResult<IEnumerable<MeasurementGraphStreamInfo>>(DataDisplayInfos.MeasurementGraphStreamInfoList.ToList());
    /// <summary>
    /// An unknown streamId gives an empty list, not null, unlike the other lookups. A found stream
    /// must have a non-null AxisInfoList for ToList to run.
    /// </summary>
    public static Task<IEnumerable<MeasurementGraphStreamAxisInfo>> GetMeasurementGraphStreamAxisInfoForStream(int streamId) => Task.FromResult<IEnumerable<MeasurementGraphStreamAxisInfo>>(DataDisplayInfos.MeasurementGraphStreamInfoList.FirstOrDefault(x => x.Id == streamId)?.AxisInfoList.ToList() ?? new List<MeasurementGraphStreamAxisInfo>());
    #endregion

    #region Graphs
    /// <summary>
    /// Returns the concrete graph type.
    /// </summary>
    public static Task<MeasurementGraphInfo> GetMeasurementGraphInfoById(int id) => Task.FromResult<MeasurementGraphInfo>(DataDisplayInfos.MeasurementGraphInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<MeasurementGraphInfo>> GetMeasurementGraphInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<MeasurementGraphInfo>>(DataDisplayInfos.MeasurementGraphInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<MeasurementGraphInfo>> GetAllMeasurementGraphInfos() => Task.FromResult<IEnumerable<MeasurementGraphInfo>>(DataDisplayInfos.MeasurementGraphInfoList.ToList());
    #endregion

    #region Measurements
    /// <summary>
    /// Measurement 1 is Loop impedance and 2 is Voltage in the generated catalogue.
    /// </summary>
    public static Task<IMeasurementInfo> GetMeasurementInfoById(int id) => Task.FromResult<IMeasurementInfo>(DataDisplayInfos.MeasurementInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IMeasurementInfo>> GetMeasurementInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IMeasurementInfo>>(DataDisplayInfos.MeasurementInfoList.Where(x => ids.Contains(x.Id)).ToList());
    /// <summary>
    /// Exact, case-sensitive match on Name, for example "Loop impedance".
    /// </summary>
    public static Task<IMeasurementInfo> GetMeasurementInfoByName(string name) => Task.FromResult<IMeasurementInfo>(DataDisplayInfos.MeasurementInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<IMeasurementInfo>> GetMeasurementInfoListByNames(params string[] names) => Task.FromResult<IEnumerable<IMeasurementInfo>>(DataDisplayInfos.MeasurementInfoList.Where(x => names.Contains(x.Name)).ToList());
    public static Task<IEnumerable<IMeasurementInfo>> GetAllMeasurementInfos() => Task.FromResult<IEnumerable<IMeasurementInfo>>(DataDisplayInfos.MeasurementInfoList.ToList());
    #endregion

    #region Inspections
    /// <summary>
    /// Searches MeasurementInspectionInfoList; inspection 1 is the visual inspection.
    /// </summary>
    public static Task<IMeasurementInspectionInfo> GetMeasurementInspectionById(int id) => Task.FromResult<IMeasurementInspectionInfo>(DataDisplayInfos.MeasurementInspectionInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IMeasurementInspectionInfo>> GetMeasurementInspectionInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IMeasurementInspectionInfo>>(DataDisplayInfos.MeasurementInspectionInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IMeasurementInspectionInfo> GetMeasurementInspectionByName(string name) => Task.FromResult<IMeasurementInspectionInfo>(DataDisplayInfos.MeasurementInspectionInfoList.FirstOrDefault(x => x.Name == name));
    public static Task<IEnumerable<IMeasurementInspectionInfo>> GetMeasurementInspectionInfoListByNames(params string[] names) => Task.FromResult<IEnumerable<IMeasurementInspectionInfo>>(DataDisplayInfos.MeasurementInspectionInfoList.Where(x => names.Contains(x.Name)).ToList());
    public static Task<IEnumerable<IMeasurementInspectionInfo>> GetAllMeasurementInspectionInfos() => Task.FromResult<IEnumerable<IMeasurementInspectionInfo>>(DataDisplayInfos.MeasurementInspectionInfoList.ToList());
    #endregion

    #region InspectionDataTypes
    /// <summary>
    /// Data type 1 is Pass/Fail.
    /// </summary>
    public static Task<IMeasurementInspectionDataTypeInfo> GetMeasurementInspectionDataTypeById(int id) => Task.FromResult<IMeasurementInspectionDataTypeInfo>(DataDisplayInfos.MeasurementInspectionDataTypeInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IMeasurementInspectionDataTypeInfo>> GetMeasurementInspectionDataTypeInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IMeasurementInspectionDataTypeInfo>>(DataDisplayInfos.MeasurementInspectionDataTypeInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IMeasurementInspectionDataTypeInfo>> GetAllMeasurementInspectionDataTypeInfos() => Task.FromResult<IEnumerable<IMeasurementInspectionDataTypeInfo>>(DataDisplayInfos.MeasurementInspectionDataTypeInfoList.ToList());
    #endregion

    #region InspectionDataTypePredefinedValues
    /// <summary>
    /// Predefined values 1 and 2 carry the Pass and Fail status ints in EnumValue.
    /// </summary>
    public static Task<IMeasurementInspectionDataTypePredefinedValueInfo> GetMeasurementInspectionDataTypePredefinedValueById(int id) => Task.FromResult<IMeasurementInspectionDataTypePredefinedValueInfo>(DataDisplayInfos.MeasurementInspectionDataTypePredefinedValueInfoList.FirstOrDefault(x => x.Id == id));
    public static Task<IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo>> GetMeasurementInspectionDataTypePredefinedValueInfoListByIds(List<int> ids) => Task.FromResult<IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo>>(DataDisplayInfos.MeasurementInspectionDataTypePredefinedValueInfoList.Where(x => ids.Contains(x.Id)).ToList());
    public static Task<IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo>> GetAllMeasurementInspectionDataTypePredefinedValueInfos() => Task.FromResult<IEnumerable<IMeasurementInspectionDataTypePredefinedValueInfo>>(DataDisplayInfos.MeasurementInspectionDataTypePredefinedValueInfoList.ToList());
    #endregion

    /// <summary>
    /// The first version record, or null when the table is empty.
    /// </summary>
    public static Task<VersionInfo> GetVersionInfo()
    {
        // Runs the type initializer of DataDisplayInfos if it has not run yet. This method touches
        // none of its lists, so without this call whatever that constructor sets up might not be
        // done before DataProvider.Default is read.
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(DataDisplayInfos).TypeHandle);
        // Converts the stored version models into VersionInfo wrappers and takes the first. With
        // the generated catalogue, that is "Catalogue" 1.0.0.
        return Task.FromResult(BaseWrapper.Default.ConvertListToWrapped<VersionInfo, Models.CommonModels.VersionInfo>(DataProvider.Default.GetList<Models.CommonModels.VersionInfo>()).FirstOrDefault());
    }
}
