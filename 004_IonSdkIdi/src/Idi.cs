/*
 * Declares the contracts that tie this SDK layer together, with no behaviour of their own. An
 * internal asynchronous repository looks up Ddr info objects by id, id list, name, names, or in
 * bulk, and exposes a Measurement info group. Public interfaces describe tests, inspections and
 * measurement members, which carry a Value, a status and property-change notification. Internal
 * interfaces cover scripting, property and value observers, status setters, object initializers
 * and value-data comparison and arithmetic. Each observer, status and initializer contract pairs a
 * synchronous member with a Task-returning one, so implementers must supply both.
 */
namespace Ion.Sdk.Idi
{
    using Microsoft.Extensions.Caching.Memory;
    using Serilog;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using System.Threading.Tasks;

	#region Objects

	#region Interfaces

	/// <summary>
	/// Exposes methods to obtain information asynchronously.
	/// </summary>
	internal interface IInfoRepositoryAsync
	{
		#region Methods

		#region Fuses

		/// <summary>
		/// Each entity group follows one shape: a single lookup by id, a list lookup by a List of
		/// ids, and a call that returns all entries; groups with names also get lookups by one name
		/// and by several names.
		/// </summary>
		Task<IEnumerable<Ddr.IFuseInfo>> GetFuseInfoListByFuseTypeId(int fuseTypeId);
		Task<Ddr.IFuseTypeInfo> GetFuseTypeInfoById(int id);
		Task<IEnumerable<Ddr.IFuseTypeInfo>> GetFuseTypeInfoListByIds(List<int> ids);
		Task<IEnumerable<Ddr.IFuseTypeInfo>> GetAllFuseTypeInfos();
		#endregion Fuses

		#region Units
		Task<Ddr.IUnitInfo> GetUnitInfoById(int id);
		Task<IEnumerable<Ddr.IUnitInfo>> GetUnitInfoListByIds(List<int> ids);
		Task<Ddr.IUnitInfo> GetUnitInfoByName(string name);
		/// <summary>
		/// The names overloads take params string[], so callers may pass names inline or as an
		/// array; a call with no arguments passes an empty array.
		/// </summary>
		Task<IEnumerable<Ddr.IUnitInfo>> GetUnitInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IUnitInfo>> GetAllUnitInfos();
		#endregion Units

		#region UnitPrefixes
		Task<Ddr.IUnitPrefixInfo> GetUnitPrefixInfoById(int id);
		Task<IEnumerable<Ddr.IUnitPrefixInfo>> GetUnitPrefixInfoListByIds(List<int> ids);
		Task<IEnumerable<Ddr.IUnitPrefixInfo>> GetAllUnitPrefixInfos();
		#endregion UnitPrefixes

		#region StructureObjects

		Task<Ddr.IStructureObjectInfo> GetStructureObjectInfoById(int id);
		Task<IEnumerable<Ddr.IStructureObjectInfo>> GetStructureObjectInfoListByIds(List<int> ids);
		Task<Ddr.IStructureObjectInfo> GetStructureObjectInfoByName(string name);
		Task<IEnumerable<Ddr.IStructureObjectInfo>> GetStructureObjectInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IStructureObjectInfo>> GetAllStructureObjectInfos();
		#endregion StructureObjects

		#region StructureParameters

		/// <summary>
		/// Structure parameters and measurement parameters both return IParameterInfo, so the
		/// method chosen, not the returned type, tells which set is searched.
		/// </summary>
		Task<Ddr.IParameterInfo> GetStructureParameterInfoById(int id);
		Task<IEnumerable<Ddr.IParameterInfo>> GetStructureParameterInfoListByIds(List<int> ids);
		Task<Ddr.IParameterInfo> GetStructureParameterInfoByName(string name);
		Task<IEnumerable<Ddr.IParameterInfo>> GetStructureParameterInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IParameterInfo>> GetAllStructureParameterInfos();
		#endregion StructureParameters

		#region Languages

		/// <summary>
		/// Languages return the concrete LanguageInfo class rather than an interface, so callers
		/// depend on that class directly.
		/// </summary>
		Task<Ddr.LanguageInfo> GetLanguageInfoById(int id);
		Task<IEnumerable<Ddr.LanguageInfo>> GetLanguageInfoListByIds(List<int> ids);
		Task<Ddr.LanguageInfo> GetLanguageInfoByName(string name);
		Task<IEnumerable<Ddr.LanguageInfo>> GetLanguageInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.LanguageInfo>> GetAllLanguageInfos();
		#endregion Languages

		#region Regions
		Task<Ddr.IRegionInfo> GetRegionInfoById(int id);
		Task<IEnumerable<Ddr.IRegionInfo>> GetRegionInfoListByIds(List<int> ids);
		Task<Ddr.IRegionInfo> GetRegionInfoByName(string name);
		Task<IEnumerable<Ddr.IRegionInfo>> GetRegionInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IRegionInfo>> GetAllRegionInfos();
		/// <summary>
		/// Takes the id of a region and returns the regions listed under it, as opposed to the id
		/// lookups above.
		/// </summary>
		Task<IEnumerable<Ddr.IRegionInfo>> GetChildRegionInfos(int regionId);
		#endregion Regions

		#region GeneralStatuses
		Task<Ddr.IGeneralStatusInfo> GetGeneralStatusInfoById(int id);
		Task<IEnumerable<Ddr.IGeneralStatusInfo>> GetGeneralStatusInfoListByIds(List<int> ids);
		Task<IEnumerable<Ddr.IGeneralStatusInfo>> GetAllGeneralStatusInfos();
		#endregion GeneralStatuses

		#region AreaGroups
		Task<Ddr.IAreaGroupInfo> GetAreaGroupInfoById(int id);
		Task<IEnumerable<Ddr.IAreaGroupInfo>> GetAreaGroupInfoListByIds(List<int> ids);
		Task<Ddr.IAreaGroupInfo> GetAreaGroupInfoByName(string name);
		Task<IEnumerable<Ddr.IAreaGroupInfo>> GetAreaGroupInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IAreaGroupInfo>> GetAllAreaGroupInfos();
		#endregion AreaGroups

		#region Instruments
		/// <summary>
		/// Single instrument and instrument variant lookups are named InstrumentGetById and
		/// InstrumentGetByName, while their list and bulk lookups keep the GetXInfoList pattern.
		/// </summary>
		Task<Ddr.InstrumentInfo> InstrumentGetById(int id);
		Task<IEnumerable<Ddr.InstrumentInfo>> GetInstrumentInfoListByIds(List<int> ids);
		Task<Ddr.InstrumentInfo> InstrumentGetByName(string name);
		Task<IEnumerable<Ddr.InstrumentInfo>> GetInstrumentInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.InstrumentInfo>> GetAllInstrumentInfos();
		#endregion Instruments

		#region InstrumentVariants
		Task<Ddr.InstrumentVariantInfo> InstrumentVariantGetById(int id);
		Task<IEnumerable<Ddr.InstrumentVariantInfo>> GetInstrumentVariantInfoListByIds(List<int> ids);
		Task<Ddr.InstrumentVariantInfo> InstrumentVariantGetByName(string name);
		Task<IEnumerable<Ddr.InstrumentVariantInfo>> GetInstrumentVariantInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.InstrumentVariantInfo>> GetAllInstrumentVariantInfos();
		#endregion InstrumentVariants

		#region Versions
		/// <summary>
		/// Takes no argument and returns one VersionInfo object.
		/// </summary>
		Task<Ddr.VersionInfo> GetVersionInfo();
		#endregion Versions

		#region Measurements

		#region DataTypes
		Task<Ddr.IParameterInfo> GetMeasurementParameterInfoById(int id);
		Task<IEnumerable<Ddr.IParameterInfo>> GetMeasurementParameterInfoListByIds(List<int> ids);
		Task<Ddr.IParameterInfo> GetMeasurementParameterInfoByName(string name);
		/// <summary>
		/// Returns IEnumerable of the concrete ParameterInfo while its siblings return
		/// IParameterInfo; because IEnumerable is covariant the result can still be assigned to
		/// IEnumerable of IParameterInfo.
		/// </summary>
		Task<IEnumerable<Ddr.ParameterInfo>> GetMeasurementParameterInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IParameterInfo>> GetAllMeasurementParameterInfos();
		#endregion DataTypes

		#region ValueTypes
		Task<Ddr.IParameterValueTypeInfo> GetParameterValueTypeById(int id);
		Task<IEnumerable<Ddr.IParameterValueTypeInfo>> GetParameterValueTypeInfoListByIds(List<int> ids);
		Task<IEnumerable<Ddr.IParameterValueTypeInfo>> GetAllParameterValueTypeInfos();
		#endregion ValueTypes

		#region ResultLimits
		Task<Ddr.IMeasurementResultLimitInfo> GetMeasurementResultLimitInfoById(int id);
		Task<IEnumerable<Ddr.IMeasurementResultLimitInfo>> GetMeasurementResultLimitInfoListByIds(List<int> ids);
		Task<Ddr.IMeasurementResultLimitInfo> GetMeasurementResultLimitInfoByName(string name);
		Task<IEnumerable<Ddr.IMeasurementResultLimitInfo>> GetMeasurementResultLimitInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IMeasurementResultLimitInfo>> GetAllMeasurementResultLimitInfos();
		#endregion ResultLimits

		#region ResultTypes
		Task<Ddr.IMeasurementResultInfo> GetMeasurementResultInfoById(int id);
		Task<IEnumerable<Ddr.IMeasurementResultInfo>> GetMeasurementResultInfoListByIds(List<int> ids);
		Task<Ddr.IMeasurementResultInfo> GetMeasurementResultInfoByName(string name);
		Task<IEnumerable<Ddr.IMeasurementResultInfo>> GetMeasurementResultInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IMeasurementResultInfo>> GetAllMeasurementResultInfos();
		#endregion ResultTypes

		#region GraphStreams
		Task<Ddr.MeasurementGraphStreamInfo> GetMeasurementGraphStreamInfoById(int id);
		Task<IEnumerable<Ddr.MeasurementGraphStreamInfo>> GetMeasurementGraphStreamInfoListByIds(List<int> ids);
		Task<Ddr.MeasurementGraphStreamInfo> GetMeasurementGraphStreamInfoByName(string name);
		Task<IEnumerable<Ddr.MeasurementGraphStreamInfo>> GetMeasurementGraphStreamInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.MeasurementGraphStreamInfo>> GetAllMeasurementGraphStreamInfos();
		/// <summary>
		/// Returns the axis descriptions that belong to the stream with the given id.
		/// </summary>
		Task<IEnumerable<Ddr.MeasurementGraphStreamAxisInfo>> GetMeasurementGraphStreamAxisInfoForStream(int streamId);
		#endregion GraphStreams

		#region Graphs
		Task<Ddr.MeasurementGraphInfo> GetMeasurementGraphInfoById(int id);
		Task<IEnumerable<Ddr.MeasurementGraphInfo>> GetMeasurementGraphInfoListByIds(List<int> ids);
		Task<Ddr.MeasurementGraphInfo> GetMeasurementGraphInfoByName(string name);
		Task<IEnumerable<Ddr.MeasurementGraphInfo>> GetMeasurementGraphInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.MeasurementGraphInfo>> GetAllMeasurementGraphInfos();
		#endregion Graphs

		#region TestMembers
		Task<Ddr.IMeasurementInfo> GetMeasurementInfoById(int id);
		Task<IEnumerable<Ddr.IMeasurementInfo>> GetMeasurementInfoListByIds(List<int> ids);
		Task<Ddr.IMeasurementInfo> GetMeasurementInfoByName(string name);
		Task<IEnumerable<Ddr.IMeasurementInfo>> GetMeasurementInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IMeasurementInfo>> GetAllMeasurementInfos();
		/// <summary>
		/// Inspection single lookups omit Info from their names, unlike the list and bulk calls
		/// that follow.
		/// </summary>
		Task<Ddr.IMeasurementInspectionInfo> GetMeasurementInspectionById(int id);
		Task<IEnumerable<Ddr.IMeasurementInspectionInfo>> GetMeasurementInspectionInfoListByIds(List<int> ids);
		Task<Ddr.IMeasurementInspectionInfo> GetMeasurementInspectionByName(string name);
		Task<IEnumerable<Ddr.IMeasurementInspectionInfo>> GetMeasurementInspectionInfoListByNames(params string[] names);
		Task<IEnumerable<Ddr.IMeasurementInspectionInfo>> GetAllMeasurementInspectionInfos();

		#region DataTypes
		Task<Ddr.IMeasurementInspectionDataTypeInfo> GetMeasurementInspectionDataTypeById(int id);
		Task<IEnumerable<Ddr.IMeasurementInspectionDataTypeInfo>> GetMeasurementInspectionDataTypeInfoListByIds(List<int> ids);
		Task<IEnumerable<Ddr.IMeasurementInspectionDataTypeInfo>> GetAllMeasurementInspectionDataTypeInfos();
		#endregion DataTypes

		#region DataTypePredefinedValues
		Task<Ddr.IMeasurementInspectionDataTypePredefinedValueInfo> GetMeasurementInspectionDataTypePredefinedValueById(int id);
		Task<IEnumerable<Ddr.IMeasurementInspectionDataTypePredefinedValueInfo>> GetMeasurementInspectionDataTypePredefinedValueInfoListByIds(List<int> ids);
		Task<IEnumerable<Ddr.IMeasurementInspectionDataTypePredefinedValueInfo>> GetAllMeasurementInspectionDataTypePredefinedValueInfos();
		#endregion DataTypePredefinedValues
		#endregion TestMembers

		#endregion Measurements

		#endregion Methods

		#region Properties

		/// <summary>
		/// Gives access to a separate asynchronous info group for measurements, alongside the
		/// measurement lookups declared directly above.
		/// </summary>
		IInfoGroupAsync Measurement { get; }

		#endregion
	}

	/// <summary>
	/// Interface representing a single inspection.
	/// </summary>
	public interface IInspection : ITest, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the info object that describes this object.
		/// </summary>
		Ddr.IMeasurementInspectionInfo Info { get; }

		/// <summary>
		/// Indicated whether the parameter was inspected or not.
		/// </summary>
		bool WasInspected { get; }

		/// <summary>
		/// Gets the timestamp of the test result, if it has already been tested.
		/// </summary>
		DateTime? TestDateTime { get; }

		/// <summary>
		/// Gets or sets the Value object.
		/// </summary>
		Value Value { get; set; }

		/// <summary>
		/// Gets a list of pre-configures values.
		/// </summary>
		IEnumerable<Value> PredefinedValues { get; }

		/// <summary>
		/// Gets a list of child inspections belonging to the current one.
		/// </summary>
		IEnumerable<IInspection> Children { get; }
	}

	/// <summary>
	/// Defines an object that can be assigned to an instrument.
	/// </summary>
	internal interface IInstrumentObject
	{
		/// <summary>
		/// Receives the Instrument the implementing object is assigned to.
		/// </summary>
		void Set(Instrument instrument);
	}

	/// <summary>
	/// Interface representing a group members.
	/// </summary>
	public interface IMeasurementMember : IValueContainer, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the info object that describes this object.
		/// </summary>
		Ddr.IValueInfo Info { get; }

		/// <summary>
		/// Gets the Measurement instance that encloses all related objects.
		/// </summary>
		Measurement Measurement { get; }
	}

	/// <summary>
	/// Converts in both directions: ToObject builds a TObject from the implementer, and From reads
	/// a TObject plus extra arguments and returns an untyped object that callers must cast.
	/// </summary>
	internal interface IObjectInitializer<TObject>
	{
		TObject ToObject();
		Task<TObject> ToObjectAsync();
		object From(TObject source, params object[] args);
		Task<object> FromAsync(TObject source, params object[] args);
	}

	/// <summary>
	/// Has the same shape as IProperty below, but the two are separate types, so implementing one
	/// does not satisfy the other.
	/// </summary>
	internal interface IParameter<TValue>
	{
		TValue Value { get; set; }
	}

	/// <summary>
	/// Receives property changes raised by another object, with a synchronous and an awaitable
	/// variant.
	/// </summary>
	internal interface IPropertyObserver
	{
		void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e);
		Task NotifyPropertyChangedAsync(object sender, PropertyChangedEventArgs e);
	}

	internal interface IProperty<TValue>
	{
		TValue Value { get; set; }
	}

	internal interface IRegionErrorInfo
	{
		#region Properties

		/// <summary>
		/// Flag reporting that a region did not match.
		/// </summary>
		bool ErrorRegionMismatched { get; }

		#endregion Properties
	}

	/// <summary>
	/// Interface used as bridge for Ubasic functionality.
	/// </summary>
	internal interface IScriptedObject
	{
		/// <summary>
		/// Text that names this object to scripts.
		/// </summary>
		string Identifier { get; }
		/// <summary>
		/// Written fully qualified here, while the other members of this file use the shorter Ddr
		/// prefix.
		/// </summary>
		Ion.Sdk.Ddr.GeneralStatus Status { get; set; }
		/// <summary>
		/// Read-only here; scripts change it through ResolveValue rather than a setter.
		/// </summary>
		Value Value { get; }

		void SetAvailable(bool available);
		/// <summary>
		/// The overload with an identifier targets a named item, while the one-argument form takes
		/// no name.
		/// </summary>
		void SetAvailable(string identifier, bool available);
		void ResolveValue(IValueData valueData);
	}

	/// <summary>
	/// Interface used to vend scripted objects.
	/// </summary>
	internal interface IScriptedObjectProvider
	{
		/// <summary>
		/// Returns the object through which scripts reach the implementer.
		/// </summary>
		IScriptedObject GetScriptedObject();
	}

	internal interface IStatusObject
	{
		Ddr.GeneralStatus Status { get; set; }

		/// <summary>
		/// Offers an awaitable alternative to the Status setter above.
		/// </summary>
		Task SetStatusAsync(Ddr.GeneralStatus status);
	}

	/// <summary>
	/// Interface representing a single test step.
	/// </summary>
	public interface ITest
	{
		/// <summary>
		/// The GUID of the object.
		/// </summary>
		string Guid { get; }

		/// <summary>
		/// The GUID of the initial object definition.
		/// </summary>
		/// <remarks>Multitype flows may result in multiple variants of an object, sharing a single base GUID.</remarks>
		string BaseGuid { get; }
		
		/// <summary>
		/// Get the instrument GUID for this test.
		/// </summary>
		string InstrumentGuid { get; }

		/// <summary>
		/// The status reflecting the test.
		/// </summary>
		Ddr.GeneralStatus Status { get; }

		/// <summary>
		/// The region the test is intended to be deployed in.
		/// </summary>
		Region Region { get; }

		/// <summary>
		/// Clone this object.
		/// </summary>
		/// <returns></returns>
		ITest Clone();
		/// <summary>
		/// Clone this object.
		/// </summary>
		/// <returns></returns>
		Task<ITest> CloneAsync();
	}

	internal interface ITextProperty
	{
		string Text { get; set; }
		/// <summary>
		/// Lets callers tell an unset value apart from whatever Text holds.
		/// </summary>
		bool IsValueSet { get; }
	}

	/// <summary>
	/// Interface representing a single result parameter.
	/// </summary>
	public interface IValueContainer : INotifyPropertyChanged
	{
		Value Value { get; set; }

		/// <summary>
		/// Awaitable counterpart of the Value setter, declared alongside it.
		/// </summary>
		Task SetValueAsync(Value value);

		/// <summary>
		/// Returns the complete range of possible result values.
		/// </summary>
		IEnumerable<Value> PredefinedValues { get; }
		/// <summary>
		/// Get a value indicating whether the container allows user defined values or not.
		/// </summary>
		bool AllowsCustomValues { get; }
		/// <summary>
		/// Returns list of constraints the value is subjected to.
		/// </summary>
		IEnumerable<Value.Constraint> Constraints { get; }
	}

	/// <summary>
	/// Interface used to compare and calculate with value data.
	/// </summary>
	internal interface IValueData
	{
		#region Methods

		/// <summary>
		/// Returns Uncomparable as a fourth outcome besides Greater, Lesser and Equal, so callers
		/// must handle it rather than treat every result as an ordering.
		/// </summary>
		ValueDataCompareResult CompareTo(IValueData other);
		Task<ValueDataCompareResult> CompareToAsync(IValueData other);

		/// <summary>
		/// These overloads compare against two or three other values and yield a GeneralStatus
		/// instead of a ValueDataCompareResult.
		/// </summary>
		Ddr.GeneralStatus CompareTo(IValueData first, IValueData second, IValueData third);
		Ddr.GeneralStatus CompareTo(IValueData first, IValueData second);

		/// <summary>
		/// Multiply, Divide and CalculateSum each take another IValueData and return an IValueData
		/// result.
		/// </summary>
		IValueData Multiply(IValueData factor);
		IValueData Divide(IValueData divisor);

		IValueData CalculateSum(IValueData other);

		string ToText();

		#endregion Methods

		#region Properties

		/// <summary>
		/// Reports whether the data holds a valid value.
		/// </summary>
		bool IsValid { get; }

		#endregion Properties
	}

	internal interface IValueObserver
	{
		/// <summary>
		/// Receives ValueChangedEventArgs, as opposed to IPropertyObserver which receives
		/// property-change arguments.
		/// </summary>
		void NotifyValueChanged(object sender, ValueChangedEventArgs e);
		Task NotifyValueChangedAsync(object sender, ValueChangedEventArgs e);
	}

	#endregion  //Interfaces

	#region Constants

	public enum IdiExceptionType
	{
		/// <summary>
		/// Categories for SDK exceptions; Unknown is the last member.
		/// </summary>
		NotValid,
		NotAllowed,
		Unknown
	}

	public static class LogMessageType
	{
		/// <summary>
		/// These are const strings, so their text is copied into each compiled caller and a change
		/// needs callers to be rebuilt.
		/// </summary>
		public const string PAGES_ERROR = "PagesError";
        public const string CORRUPT_BIN_PATH = "CorruptBinPath";
    }

	#endregion  //Constants

	#region Enums

	/// <summary>
	/// Default is the first member and so takes the value 0, which is also default of this enum.
	/// </summary>
	internal enum ObjectInitializerDirective
	{
		Default,
		CreateEmptyTypes
	}

	internal enum ValueDataCompareResult
	{
		Greater,
		Lesser,
		Equal,
		Uncomparable
	}

	internal enum ValueDataType
	{
		/// <summary>
		/// Explicit and implicit values give Text 4, Integer 5, Double 6, ValueUnit 7,
		/// SelectionFromFile 9, AffiliationFromFile 10 and KeyValuesArray 47, so 0 to 3 and 8 name
		/// no member and default of this enum is the unnamed 0. Inserting a member after Text would
		/// shift Integer, Double and ValueUnit.
		/// </summary>
		Text = 4,
		Integer,
		Double,
		ValueUnit,
		SelectionFromFile = 9,
		AffiliationFromFile,
		KeyValuesArray = 47,
	}

	#endregion  //Enums
	#endregion // Objects
}
