/*
 * Obsolete synchronous repository that exposes reference data as read-only sequences. The data
 * covers fuses, instruments, languages, measurements and their results and limits, parameters,
 * regions, structure objects and units. Every member has only a getter, so callers read data but
 * cannot assign it through this interface. Measurement is the one member that hands back an
 * IInfoGroup lookup instead of a ready list.
 */
using Ion.Sdk.Ddr;
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Idi;

[Obsolete("Use IInfoRepositoryAsync")]
internal interface IInfoRepository
{
	IEnumerable<IFuseInfo> FuseInfoList
	{
		get;
	}

	IEnumerable<IFuseTypeInfo> FuseTypeInfoList
	{
		get;
	}

	IEnumerable<InstrumentInfo> InstrumentInfoList
	{
		get;
	}

	IEnumerable<InstrumentVariantInfo> InstrumentVariantInfoList
	{
		get;
	}

	IEnumerable<LanguageInfo> LanguageInfoList
	{
		get;
	}

	IEnumerable<MeasurementGraphInfo> MeasurementGraphInfoList
	{
		get;
	}

	IEnumerable<MeasurementGraphStreamInfo> MeasurementGraphStreamInfoList
	{
		get;
	}

	IEnumerable<IMeasurementInfo> MeasurementInfoList
	{
		get;
	}

	IEnumerable<IMeasurementInspectionInfo> MeasurementInspectionInfoList
	{
		get;
	}

	IEnumerable<MeasurementInspectionDataTypeInfo> MeasurementInspectionDataTypeInfoList
	{
		get;
	}

	IEnumerable<MeasurementInspectionDataTypePredefinedValueInfo> MeasurementInspectionDataTypePredefinedValueInfoList
	{
		get;
	}

	/// <summary>
	/// The fully qualified Ddr name fixes the element type; ParameterInfoList below uses the same
	/// type.
	/// </summary>
	IEnumerable<Ion.Sdk.Ddr.ParameterInfo> MeasurementParameterInfoList
	{
		get;
	}

	IEnumerable<MeasurementResultInfo> MeasurementResultInfoList
	{
		get;
	}

	IEnumerable<MeasurementResultLimitInfo> MeasurementResultLimitInfoList
	{
		get;
	}

	IEnumerable<Ion.Sdk.Ddr.ParameterInfo> ParameterInfoList
	{
		get;
	}

	IEnumerable<ParameterValueTypeInfo> ParameterValueTypeInfoList
	{
		get;
	}

	IEnumerable<ProfileParameterInfo> ProfileParameterInfoList
	{
		get;
	}

	IEnumerable<RegionInfo> RegionInfoList
	{
		get;
	}

	IEnumerable<IStructureObjectInfo> StructureObjectInfoList
	{
		get;
	}

	IEnumerable<IUnitInfo> UnitInfoList
	{
		get;
	}

	IEnumerable<IUnitPrefixInfo> UnitPrefixInfoList
	{
		get;
	}

	/// <summary>
	/// A single string, unlike the sequence-valued members around it.
	/// </summary>
	string VersionInfo
	{
		get;
	}

	/// <summary>
	/// Callers choose the element type through IInfoGroup.GetList rather than reading a fixed list.
	/// </summary>
	IInfoGroup Measurement
	{
		get;
	}
}
