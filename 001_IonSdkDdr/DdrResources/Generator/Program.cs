// Generator of the catalogue data in ../Data: a small DDR catalogue written with the library's own
// repository serializer (GeneralLogicRepository.BinarySerialize), one blob per table.
// Run from the repository root:  dotnet run --project 001_IonSdkDdr/DdrResources/Generator -- 001_IonSdkDdr/DdrResources/Data
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.Base;
using Ion.Sdk.Ddr.Repositories;
using M = Ion.Sdk.Ddr.Models;
using R = Ion.Sdk.Ddr.Repositories;
using Tr = Ion.Sdk.Ddr.Models.LanguageTranslationModels;

internal static class Program
{
    /// <summary>
    /// Output directory for every blob. Main sets it before the first Write, and each Write reads
    /// it, so it must stay set for the whole run.
    /// </summary>
    private static string dir;

    /// <summary>
    /// Turns the rows into a list and has the repository serialize all of them into dir at once.
    /// Each table therefore gets one Write call that carries all of its rows.
    /// </summary>
    private static void Write<T>(GeneralLogicRepository<T> repository, params T[] items) where T : BaseModel =>
        repository.BinarySerialize(items.ToList(), dir);

    /// <summary>
    /// Builds a new instance on each call, so no two catalogue rows share one properties object.
    /// The parameter is visible and editable both in settings and locally.
    /// </summary>
    private static M.PropertiesModels.PcProperties Pc() => new() { VisibleInSettings = true, EditableInSettings = true, VisibleLocal = true, EditableLocal = true };
    /// <summary>
    /// Same four flags as Pc, for the instrument side. A new object is built per row.
    /// </summary>
    private static M.PropertiesModels.InstrumentProperties Instr() => new() { VisibleInSettings = true, EditableInSettings = true, VisibleLocal = true, EditableLocal = true };
    /// <summary>
    /// Only the free-text parameters (Name, Date_StartEvaluation and the appliance parameters) pass
    /// true. List parameters keep the default false.
    /// </summary>
    private static M.PropertiesModels.ParameterProperties Props(bool allowCustomValues = false) => new() { AllowCustomValues = allowCustomValues };
    /// <summary>
    /// Marks a row as supported by instrument variant 1 (Installation tester Standard), as its
    /// default value. Variants 2, 3 and 4 appear in no support list.
    /// </summary>
    private static List<M.InstrumentModels.InstrumentSupportInfo> Support() => new() { new M.InstrumentModels.InstrumentSupportInfo { InstrumentVariantId = 1, IsDefaultValue = true } };
    /// <summary>
    /// Master region 1 with ChildMask 3, which is bits 1 and 2. Those bits select Germany
    /// (MaskValue 1) and Austria (MaskValue 2), so a row built with this is in both children of
    /// Europe.
    /// </summary>
    private static List<M.CommonModels.SimpleRegionInfo> Europe() => new() { new M.CommonModels.SimpleRegionInfo { Id = 1, ChildMask = 3 } };
    /// <summary>
    /// Selects the child with MaskValue 1 under the given master. Region(2000) reaches 2001,
    /// Region(5000) reaches 5001, and Region(10000) reaches the PV modules child.
    /// </summary>
    private static M.CommonModels.SimpleRegionInfo Region(int id) => new() { Id = id, ChildMask = 1 };

    // Makes a parameter available in region 10000 (child 1) too, the region 002's PvModule.Read gives every module.
    private static M.MeasurementModels.MeasurementParameterInfo InPv(M.MeasurementModels.MeasurementParameterInfo parameter)
    {
        // Appends to the list Europe() already gave, so the parameter keeps Europe and gains the
        // PV region. It mutates and returns the same instance, so it can wrap a call inside
        // Write's arguments.
        parameter.RegionInfoList.Add(Region(10000));
        return parameter;
    }

    /// <summary>
    /// Overload for parameter values; their region list is the RegionInfos property rather than
    /// RegionInfoList.
    /// </summary>
    private static M.MeasurementModels.MeasurementParameterValueInfo InPv(M.MeasurementModels.MeasurementParameterValueInfo value)
    {
        // Appends to the value's existing Europe list, so values 320 and 321 stay in Europe and
        // also reach the PV region.
        value.RegionInfos.Add(Region(10000));
        return value;
    }

    /// <summary>
    /// The values become ValueInfoIds, which must match rows of the value table whose ParentId is
    /// this id. For example, parameter 30 lists 1 and 2, the "230 V" and "400 V" rows with ParentId
    /// 30. With no values the list is empty, as for the text parameters. UnitPrefixId -1 is the
    /// no-prefix row.
    /// </summary>
    private static M.MeasurementModels.MeasurementParameterInfo MeasurementParameter(int id, string name, int valueType, int unit, string caption, params int[] values) => new()
    {
        Id = id, Name = name, KeyStringName = name, Caption = caption, ValueDataTypeId = valueType, UnitId = unit, UnitPrefixId = -1,
        ValueInfoIds = values.ToList(), RegionInfoList = Europe(), PcProperties = Pc(), InstrumentProperties = Instr(), ParameterProperties = Props(),
        InstrumentSupportInfoList = Support(),
    };

    // A text parameter of the appliance (structure object 42) that 002's MI3309 translator fills, in its region 2000.
    private static M.StructureObjectsModels.StructureParameterInfo ApplianceParameter(int id, string name, string caption) => new()
    {
        Id = id, Name = name, KeyStringName = name, Caption = caption, ValueDataTypeId = 2, RegionInfoList = new() { Region(2000) }, PcProperties = Pc(),
        InstrumentProperties = Instr(), ParameterProperties = Props(true), InstrumentSupportInfoList = Support(),
    };

    /// <summary>
    /// Results are numbers (value type 6) that display their unit and prefix. For example,
    /// Result(2, "Ik", 2, 2, ...) pairs Ampere with prefix Kilo (factor 1000), while Zs pairs Ohm
    /// with prefix -1 (None).
    /// </summary>
    private static M.MeasurementModels.MeasurementResultInfo Result(int id, string name, int unit, int prefix, string caption) => new()
    {
        Id = id, Name = name, KeyStringName = name, Caption = caption, ValueDataTypeId = 6, UnitId = unit, UnitPrefixId = prefix, DisplayUnitAndPrefix = true,
        RegionInfoList = Europe(), PcProperties = Pc(), InstrumentProperties = Instr(), ParameterProperties = Props(), InstrumentSupportInfoList = Support(),
    };

    /// <summary>
    /// Regions come from the caller so that limit 13 can be narrowed to Germany (master 1,
    /// ChildMask 1) while limit 14 takes all of Europe. The property AllowCustumValues is set to
    /// true.
    /// </summary>
    private static M.MeasurementModels.MeasurementResultLimitInfo Limit(int id, string name, int valueType, int unit, string caption, List<M.CommonModels.SimpleRegionInfo> regions) => new()
    {
        Id = id, Name = name, KeyStringName = name, Caption = caption, ParameterValueTypeId = valueType, UnitId = unit, UnitPrefixId = -1, AllowCustumValues = true,
        VisibleInMeasurements = true, EditableInMeasurements = true, RegionInfoList = regions, InstrumentSupportInfoList = Support(), PcProperties = Pc(), InstrumentProperties = Instr(),
    };

    /// <summary>
    /// Replaces FormulaInfoIds rather than adding to it. Only parameter 108 uses this, with formula
    /// 2.
    /// </summary>
    private static M.MeasurementModels.MeasurementParameterInfo WithFormula(M.MeasurementModels.MeasurementParameterInfo parameter, params int[] formulas)
    {
        parameter.FormulaInfoIds = formulas.ToList();
        return parameter;
    }

    /// <summary>
    /// Caption and KeyStringName both copy name. childType is stored as its int, and child is the
    /// id of what the value leads to: a parameter id for MeasurementParameter, a fuse type id for
    /// FuseType, and null with ParameterChildType.Null.
    /// </summary>
    private static M.MeasurementModels.MeasurementParameterValueInfo Value(int id, int parameter, string name, ParameterChildType childType, int? child, bool isDefault = false) => new()
    {
        Id = id, Name = name, KeyStringName = name, Caption = name, ParentId = parameter, ChildTypeId = (int)childType, ChildId = child, IsDefaultValue = isDefault,
        RegionInfos = Europe(), InstrumentSupportInfoList = Support(),
    };

    /// <summary>
    /// LangId is the language the text is written in; Id is the row being translated. Name and
    /// Caption both receive the same text.
    /// </summary>
    private static T Tran<T>(int langId, int id, string caption) where T : TranslationModel, new() => new() { LangId = langId, Id = id, Name = caption, Caption = caption };

    private static void Main(string[] args)
    {
        // With no argument, the blobs go to the current directory.
        dir = args.Length > 0 ? args[0] : ".";
        // Creates missing parent directories too, and does nothing if the directory already
        // exists.
        Directory.CreateDirectory(dir);

        // Every table first gets an empty blob, so each list of DataDisplayInfos can load; the tables below are then rewritten with content.
        foreach (var type in typeof(DataDisplayInfos).Assembly.GetTypes().Where(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(GeneralLogicRepository<>)))
        {
            // The loop keeps only concrete classes whose direct base type is a
            // GeneralLogicRepository<T>. This line builds an empty List<T> for that repository's
            // model type T, because T is only known at run time.
            var empty = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type.BaseType.GetGenericArguments()[0]));
            // Calls BinarySerialize by reflection on a fresh instance, which needs a public
            // parameterless constructor. GetMethod by name alone requires BinarySerialize to have
            // a single public overload.
            type.GetMethod("BinarySerialize").Invoke(Activator.CreateInstance(type), new object[] { empty, dir });
        }

        // GetVersionInfo returns the first row of this table, so this row is the one callers see.
        Write(new R.Common.VersionInfo(), new M.CommonModels.VersionInfo { Id = 1, Name = "Catalogue", Version = "1.0.0" });

        // Languages: 0 is the first (default) language; -1 is the callers' "no translation" id and is not a row.
        Write(new R.Common.LanguageInfo(),
            new M.CommonModels.LanguageInfo { Id = 0, Name = "English", Code = "en", BaseLanguageInfoId = 0 },
            new M.CommonModels.LanguageInfo { Id = 1, Name = "Deutsch", Code = "de", BaseLanguageInfoId = 0 });
        // One row per pair of languages. For example, (1, 0, "Englisch") is language 0 named in
        // language 1, and (0, 1, "German") is language 1 named in language 0.
        Write(new R.Translation.LanguageInfo(),
            Tran<Tr.LanguageInfo>(0, 0, "English"), Tran<Tr.LanguageInfo>(0, 1, "German"),
            Tran<Tr.LanguageInfo>(1, 0, "Englisch"), Tran<Tr.LanguageInfo>(1, 1, "Deutsch"));

        // Row -1 has empty coded and display texts. Unit 3 is coded "Ohm" but displayed as "Ω".
        Write(new R.Common.UnitInfo(),
            new M.CommonModels.UnitInfo { Id = -1, Name = "None", CodedValue = "", DisplayValue = "" },
            new M.CommonModels.UnitInfo { Id = 1, Name = "Volt", CodedValue = "V", DisplayValue = "V" },
            new M.CommonModels.UnitInfo { Id = 2, Name = "Ampere", CodedValue = "A", DisplayValue = "A" },
            new M.CommonModels.UnitInfo { Id = 3, Name = "Ohm", CodedValue = "Ohm", DisplayValue = "Ω" },
            new M.CommonModels.UnitInfo { Id = 4, Name = "Second", CodedValue = "s", DisplayValue = "s" });
        // Factor is the multiplier of the prefix: 0.001 for Milli and 1000 for Kilo, with -1
        // (None) at 1.
        Write(new R.Common.UnitPrefixInfo(),
            new M.CommonModels.UnitPrefixInfo { Id = -1, Name = "None", Factor = 1, CodedValue = "" },
            new M.CommonModels.UnitPrefixInfo { Id = 1, Name = "Milli", Factor = 0.001, CodedValue = "m" },
            new M.CommonModels.UnitPrefixInfo { Id = 2, Name = "Kilo", Factor = 1000, CodedValue = "k" });
        // Units and prefixes: -1 is the "no unit" id 004 (NumberWithUnitValueData) looks for.
        // Value types: 6 is a number 004's formulas read (scripts see 5, 6 and 7 as numbers); 9 is the fuse type that 004 (FuseConfigurator, ValueContainer) looks for.
        Write(new R.Common.ParameterValueTypeInfo(),
            new M.CommonModels.ParameterValueTypeInfo { Id = 2, Name = "Text" },
            new M.CommonModels.ParameterValueTypeInfo { Id = 3, Name = "List" },
            new M.CommonModels.ParameterValueTypeInfo { Id = 6, Name = "Number" },
            new M.CommonModels.ParameterValueTypeInfo { Id = 9, Name = "Fuse" },
            new M.CommonModels.ParameterValueTypeInfo { Id = 47, Name = "Key values" });
        // Graph 1 refers to this row through its ValueDataTypeId 1.
        Write(new R.Common.GraphValueTypeInfo(), new M.CommonModels.GraphValueTypeInfo { Id = 1, Name = "Line" });
        // A single axes type, id 1.
        Write(new R.Common.AxesValueTypeInfo(), new M.CommonModels.AxesValueTypeInfo { Id = 1, Name = "Linear" });
        // One row per listed GeneralStatus member. Id and GenStatus both hold the member's int and
        // Name holds its member name, so (int)GeneralStatus.Pass is also that row's Id. ToArray
        // fits Write's params array.
        Write(new R.Common.GeneralStatusInfo(), new[] { GeneralStatus.Nothing, GeneralStatus.Pass, GeneralStatus.Fail, GeneralStatus.Cancel, GeneralStatus.Abort, GeneralStatus.Empty }.Select(s => new M.CommonModels.GeneralStatusInfo { Id = (int)s, Name = s.ToString(), GenStatus = (int)s }).ToArray());
        // Both measurements refer to area group 1 through AreaGroupsIds.
        Write(new R.Common.AreaGroupInfo(), new M.CommonModels.AreaGroupInfo { Id = 1, Name = "Installation", KeyStringName = "Installation", Caption = "Installation", RegionInfoList = Europe() });

        // Regions: masters 1 and 2; a child region is keyed by its master and its bit in the master's child mask.
        // Masters 2000 and 5000 are the regions 002's MI3309 and MI3295 translators set; 10000 (child 1) is the PV modules' region.
        Write(new R.Common.RegionInfo(),
            new M.CommonModels.RegionInfo { Id = 1, Name = "Europe" },
            new M.CommonModels.RegionInfo { Id = 2, Name = "Americas" },
            new M.CommonModels.RegionInfo { Id = 11, Name = "Germany", MasterRegionInfoId = 1, MaskValue = 1 },
            new M.CommonModels.RegionInfo { Id = 12, Name = "Austria", MasterRegionInfoId = 1, MaskValue = 2 },
            new M.CommonModels.RegionInfo { Id = 21, Name = "USA", MasterRegionInfoId = 2, MaskValue = 1 },
            new M.CommonModels.RegionInfo { Id = 2000, Name = "Appliances" },
            new M.CommonModels.RegionInfo { Id = 2001, Name = "Appliances", MasterRegionInfoId = 2000, MaskValue = 1 },
            new M.CommonModels.RegionInfo { Id = 5000, Name = "All" },
            new M.CommonModels.RegionInfo { Id = 5001, Name = "All", MasterRegionInfoId = 5000, MaskValue = 1 },
            new M.CommonModels.RegionInfo { Id = 10000, Name = "PV modules" },
            new M.CommonModels.RegionInfo { Id = 1, Name = "PV modules", MasterRegionInfoId = 10000, MaskValue = 1 });
        // German names of Europe and its two children. The children carry BaseId 1, their master;
        // Europe itself has none.
        Write(new R.Translation.DataBaseRegionsInfo(),
            new Tr.DataRegionsInfo { LangId = 1, Id = 1, Name = "Europa", Caption = "Europa" },
            new Tr.DataRegionsInfo { LangId = 1, BaseId = 1, Id = 11, Name = "Deutschland", Caption = "Deutschland" },
            new Tr.DataRegionsInfo { LangId = 1, BaseId = 1, Id = 12, Name = "Österreich", Caption = "Österreich" });

        // The instrument lists variants 1 and 2; variants 3 and 4 belong to no instrument row.
        Write(new R.Instrument.InstrumentInfo(), new M.InstrumentModels.InstrumentInfo { Id = 1, Name = "Installation tester", Code = "IT", VariantIds = new() { 1, 2 }, InRegions = Europe() });
        // Variants 1 and 2 are in Europe; 3 and 4 are only in masters 5000 and 2000, through the
        // child with mask 1.
        Write(new R.Instrument.InstrumentVariantInfo(),
            new M.InstrumentModels.InstrumentVariantInfo { Id = 1, Name = "Installation tester Standard", Code = "IT-S", InRegions = Europe() },
            new M.InstrumentModels.InstrumentVariantInfo { Id = 2, Name = "Installation tester Plus", Code = "IT-P", InRegions = Europe() },
            // The older families' variants, coded with the profile codes 002's InstrumentDecoderHelper gives MI3295 and MI3309.
            new M.InstrumentModels.InstrumentVariantInfo { Id = 3, Name = "Step contact meter", Code = "OMICRON-MEPPA", InRegions = new() { Region(5000) } },
            new M.InstrumentModels.InstrumentVariantInfo { Id = 4, Name = "Appliance tester", Code = "DeltaPAT", InRegions = new() { Region(2000) } });

        // Structure objects: 11 (distribution board) is a child of 1 (building).
        Write(new R.StructureObjects.StructureParameterInfo(),
            new M.StructureObjectsModels.StructureParameterInfo { Id = 1, Name = "Name", KeyStringName = "Name", Caption = "Name", ValueDataTypeId = 2, RegionInfoList = Europe(), PcProperties = Pc(), InstrumentProperties = Instr(), ParameterProperties = Props(true), InstrumentSupportInfoList = Support() },
            new M.StructureObjectsModels.StructureParameterInfo { Id = 2, Name = "Earthing system", KeyStringName = "EarthingSystem", Caption = "Earthing system", ValueDataTypeId = 3, ValueInfoIds = new() { 1, 2 }, RegionInfoList = Europe(), PcProperties = Pc(), InstrumentProperties = Instr(), ParameterProperties = Props(), InstrumentSupportInfoList = Support() },
            new M.StructureObjectsModels.StructureParameterInfo { Id = 3, Name = "Date_StartEvaluation", KeyStringName = "Date_StartEvaluation", Caption = "Start of evaluation", ValueDataTypeId = 2, RegionInfoList = Europe(), PcProperties = Pc(), InstrumentProperties = Instr(), ParameterProperties = Props(true), InstrumentSupportInfoList = Support() },
            ApplianceParameter(64, "Appliance_Guid", "Appliance GUID"), ApplianceParameter(194, "Appliance_Id", "Appliance ID"), ApplianceParameter(195, "Appliance_Name", "Appliance name"),
            ApplianceParameter(212, "Appliance_Location", "Location"), ApplianceParameter(215, "Test_Period", "Test period"), ApplianceParameter(255, "Appliance_Code", "Code number"),
            ApplianceParameter(257, "Retest_Date", "Retest date"), ApplianceParameter(259, "User", "User"), ApplianceParameter(261, "Test_Date", "Test date"));
        // Both rows have ParentId 2 and ids 1 and 2, matching parameter 2's ValueInfoIds { 1, 2 }.
        // TN is the default.
        Write(new R.StructureObjects.StructureParameterValueInfo(),
            new M.StructureObjectsModels.StructureParameterValueInfo { Id = 1, Name = "TN", KeyStringName = "TN", Caption = "TN", ParentId = 2, IsDefaultValue = true, RegionInfos = Europe() },
            new M.StructureObjectsModels.StructureParameterValueInfo { Id = 2, Name = "TT", KeyStringName = "TT", Caption = "TT", ParentId = 2, RegionInfos = Europe() });
        // ObjectNamingParameterInfoId picks the parameter that names an object: 1 (Name) for
        // building, board and installation, and 195 (Appliance_Name) for the appliance. ParentIds
        // and ParentInfoList both point to building 1.
        Write(new R.StructureObjects.StructureObjectInfo(),
            new M.StructureObjectsModels.StructureObjectInfo { Id = 1, Name = "Building", ParameterIds = new() { 1 }, ObjectNamingParameterInfoId = 1 },
            new M.StructureObjectsModels.StructureObjectInfo { Id = 11, Name = "Distribution board", ParentIds = new() { 1 }, ParameterIds = new() { 1, 2 }, ObjectNamingParameterInfoId = 1,
                ParentInfoList = new() { new M.StructureObjectsModels.StructureObjectParentInfo { StructureObjectId = 1, RegionInfoList = Europe() } } },
            // 35 is one of the objects 004's RiskAnalysis counts; its parameter 3 dates the evaluation.
            new M.StructureObjectsModels.StructureObjectInfo { Id = 35, Name = "Installation", ParentIds = new() { 1 }, ParameterIds = new() { 1, 3 }, ObjectNamingParameterInfoId = 1,
                ParentInfoList = new() { new M.StructureObjectsModels.StructureObjectParentInfo { StructureObjectId = 1, RegionInfoList = Europe() } } },
            // 42 is the appliance 002's MI3309 translator makes of each stored record.
            new M.StructureObjectsModels.StructureObjectInfo { Id = 42, Name = "Appliance", ParameterIds = new() { 64, 194, 195, 212, 215, 255, 257, 259, 261 }, ObjectNamingParameterInfoId = 195 });
        // Only objects 1 and 11 get German names; 35 and 42 have no translation rows.
        Write(new R.Translation.BaseObjectStructureObjectsInfo(), Tran<Tr.ObjectStructureObjectsInfo>(1, 1, "Gebäude"), Tran<Tr.ObjectStructureObjectsInfo>(1, 11, "Verteiler"));
        // Translates structure parameter 2 (Earthing system) into language 1.
        Write(new R.Translation.ParameterParametersInfo(), Tran<Tr.ParameterParametersInfo>(1, 2, "Erdungssystem"));
        // BaseId 2 is the owning parameter, Earthing system, and Id 2 is its value TT.
        Write(new R.Translation.AttributeValueParametersInfo(), new Tr.AttributeValueParametersInfo { LangId = 1, BaseId = 2, Id = 2, Name = "TT-System", Caption = "TT-System" });

        // Measurement 1: parameters 28/29 (fuse rating/current), 108 (fuse type) and limit 13 are the ids 004 (Fuse, CustomFuse) uses.
        // Formula 1 computes limit 13 from parameters 29 and 28 (uBASIC; P/R/L prefix + id names the member); formula 2, run when
        // parameter 108 changes, looks limit 13 up in the fuse table of the chosen type. Limit 13 applies in Germany only.
        // Parameter 107's value "Fuse" has parameter 108 as its child; 108's values have the fuse types as theirs.
        Write(new R.Measurement.MeasurementParameterInfo(),
            InPv(MeasurementParameter(28, "Fuse rating", 6, 2, "Fuse rating")),
            InPv(MeasurementParameter(29, "Fuse current", 6, 2, "Fuse current")),
            MeasurementParameter(30, "Nominal voltage", 3, 1, "Nominal voltage", 1, 2),
            MeasurementParameter(107, "Protection", 3, -1, "Protection", 3, 4),
            WithFormula(MeasurementParameter(108, "Fuse type", 3, -1, "Fuse type", 5, 6, 7), 2),
            // 32 is the PV module (002's Mi3108MeasurementTranslator.Builders): a key-values parameter whose values hold parameters 28 and 29.
            InPv(MeasurementParameter(32, "PV module", 47, -1, "PV module", 320, 321)),
            // A measurement's configurator (004's Configurator 345/377/378, Connection 379-382, Function 383/384): plain texts.
            MeasurementParameter(345, "Class_ME", 2, -1, "Class"), MeasurementParameter(377, "Configurator_FE", 2, -1, "Configurator FE"),
            MeasurementParameter(378, "Configurator_SIO", 2, -1, "Configurator SIO"), MeasurementParameter(379, "Connection_Type", 2, -1, "Connection type"),
            MeasurementParameter(380, "Connection_Name", 2, -1, "Connection name"), MeasurementParameter(381, "Connection_Serial_Number", 2, -1, "Serial number"),
            MeasurementParameter(382, "Connection_Number_Of_Leads", 2, -1, "Number of leads"), MeasurementParameter(383, "AP_BF_Single_Function_Leads", 2, -1, "Function leads"),
            MeasurementParameter(384, "AP_BF_Single_Function_Name", 2, -1, "Function name"));
        // Rows 1 and 2 are written out in full because their KeyStringName ("230", "400") differs
        // from Name, which Value cannot express. Rows 3 and 4 belong to 107, rows 5 to 7 to 108,
        // and rows 320 and 321 to 32, each matching its parameter's ValueInfoIds.
        Write(new R.Measurement.MeasurementParameterValueInfo(),
            new M.MeasurementModels.MeasurementParameterValueInfo { Id = 1, Name = "230 V", KeyStringName = "230", Caption = "230 V", ParentId = 30, IsDefaultValue = true, RegionInfos = Europe(), InstrumentSupportInfoList = Support() },
            new M.MeasurementModels.MeasurementParameterValueInfo { Id = 2, Name = "400 V", KeyStringName = "400", Caption = "400 V", ParentId = 30, RegionInfos = Europe(), InstrumentSupportInfoList = Support() },
            Value(3, 107, "Fuse", ParameterChildType.MeasurementParameter, 108, true), Value(4, 107, "None", ParameterChildType.Null, null),
            Value(5, 108, "gG", ParameterChildType.FuseType, 1, true), Value(6, 108, "B", ParameterChildType.FuseType, 2), Value(7, 108, "Other", ParameterChildType.Null, null),
            InPv(Value(320, 32, "Rating", ParameterChildType.MeasurementParameter, 28)), InPv(Value(321, 32, "Current", ParameterChildType.MeasurementParameter, 29)));
        // Zs uses Ohm with no prefix, Ik uses Ampere with Kilo, and U uses Volt with no prefix.
        Write(new R.Measurement.MeasurementResultInfo(), Result(1, "Zs", 3, -1, "Loop impedance"), Result(2, "Ik", 2, 2, "Short-circuit current"), Result(3, "U", 1, -1, "Voltage"));
        // Limit 13 is a fuse limit (value type 9): its values are the fuse.config sections 004's FuseConfig reads, which take its
        // predefined value from the fuse table of the type parameter 107 leads to, at parameters 29 (time) and 28 (rating).
        Write(new R.Measurement.MeasurementResultLimitInfo(),
            Limit(13, "Ik limit", 9, 2, "Ik limit", new() { new M.CommonModels.SimpleRegionInfo { Id = 1, ChildMask = 1 } }), Limit(14, "U limit", 6, 1, "U limit", Europe()));
        // Ids come from position: "[Table] Id=107" becomes 1 and "[Multiplicator] Id=108" becomes
        // 4. Every row has ParentId 13, and its Name, KeyStringName and Caption all hold the
        // section text.
        Write(new R.Measurement.MeasurementResultLimitValueInfo(), new[] { "[Table] Id=107", "[Value] Value=29&28", "[Cond] TableId=108", "[Multiplicator] Id=108" }
            .Select((section, i) => new M.MeasurementModels.MeasurementResultLimitValueInfo { Id = i + 1, Name = section, KeyStringName = section, Caption = section, ParentId = 13, RegionInfos = Europe(), InstrumentSupportInfoList = Support() }).ToArray());
        // Measurement 1 lists formula 1 in FormulaInfoIds, and parameter 108 lists formula 2.
        Write(new R.Common.FormulaInfo(),
            new M.CommonModels.FormulaInfo { Id = 1, Name = "Ik limit from fuse", Script = "Divide(\"P29\", \"P28\", \"L13\")" },
            new M.CommonModels.FormulaInfo { Id = 2, Name = "Ik limit from fuse table", Script = "TableValue(\"P108\", \"P28\", \"P29\", \"L13\")" });
        // Measurement 1 pairs limit 13 with result 2 (Ik) under ">", and measurement 2 pairs limit
        // 14 with result 3 (U) under "<". Parameter 108 appears in measurement 1's list as well as
        // being the child of value 3 of 107.
        Write(new R.Measurement.MeasurementInfo(),
            new M.MeasurementModels.MeasurementInfo
            {
                Id = 1, Name = "Loop impedance", ParameterInfoIds = new() { 28, 29, 107, 108 }, ResultInfoIds = new() { 1, 2 }, FormulaInfoIds = new() { 1 }, GraphInfoIds = new() { 1 },
                ResultLimitWithComparerInfoList = new() { new M.MeasurementModels.MeasurementResultLimitWithComparerInfo { LimitInfoId = 13, ResultInfoId = 2, Comparer = ">" } },
                RegionInfoList = Europe(), AreaGroupsIds = new() { 1 }, InstrumentSupportInfoList = Support(),
            },
            new M.MeasurementModels.MeasurementInfo
            {
                Id = 2, Name = "Voltage", ParameterInfoIds = new() { 30 }, ResultInfoIds = new() { 3 },
                ResultLimitWithComparerInfoList = new() { new M.MeasurementModels.MeasurementResultLimitWithComparerInfo { LimitInfoId = 14, ResultInfoId = 3, Comparer = "<" } },
                RegionInfoList = Europe(), AreaGroupsIds = new() { 1 }, InstrumentSupportInfoList = Support(),
            });
        // Measurement 1 has an English and a German row; measurement 2 has only a German one.
        Write(new R.Translation.BaseObjectMeasurementsInfo(), Tran<Tr.ObjectMeasurementsInfo>(0, 1, "Loop impedance"), Tran<Tr.ObjectMeasurementsInfo>(1, 1, "Schleifenimpedanz"), Tran<Tr.ObjectMeasurementsInfo>(1, 2, "Spannung"));
        // Translates measurement parameter 28 into language 1.
        Write(new R.Translation.ParameterMeasurementParameterInfo(), Tran<Tr.ParameterMeasurementParameterInfo>(1, 28, "Nennstrom der Sicherung"));
        // Translates result 1 (Zs) into language 1.
        Write(new R.Translation.BaseObjectMeasurementResultInfo(), Tran<Tr.ObjectMeasurementResultInfo>(1, 1, "Schleifenimpedanz"));
        // Translates limit 13 into language 1.
        Write(new R.Translation.ParameterMeasurementLimitInfo(), Tran<Tr.ParameterMeasurementLimitInfo>(1, 13, "Grenzwert Ik"));
        // BaseId 30 is the parameter and Id 2 is its "400 V" value.
        Write(new R.Translation.AttributeValueMeasurementParameterInfo(), new Tr.AttributeValueMeasurementParameterInfo { LangId = 1, BaseId = 30, Id = 2, Name = "400 V (Drehstrom)", Caption = "400 V (Drehstrom)" });

        // Graph 1 of measurement 1: stream 1 with a time axis (parameter 28) and an impedance axis (result 1).
        Write(new R.Measurement.MeasurementGraphInfo(), new M.MeasurementModels.MeasurementGraphInfo { Id = 1, Name = "Loop graph", KeyStringName = "LoopGraph", Caption = "Loop graph", ValueDataTypeId = 1, StreamInfoIds = new() { 1 } });
        // Graph 1 refers to this stream through StreamInfoIds { 1 }.
        Write(new R.Measurement.MeasurementGraphStreamInfo(), new M.MeasurementModels.MeasurementGraphStreamInfo { Id = 1, Name = "Impedance stream", KeyStringName = "ImpedanceStream", Caption = "Impedance stream" });
        // StreamId ties both axes to stream 1. AssociatedObjectTypeId and AssociatedObjectId point
        // the first axis at parameter 28 and the second at result 1.
        Write(new R.Measurement.MeasurementGraphStreamAxisInfo(),
            new M.MeasurementModels.MeasurementGraphStreamAxisInfo { Id = 1, Name = "Current", StreamId = 1, ValueDataTypeId = 6, AssociatedObjectTypeId = (int)AssociatedObjectType.MeasurementParameter, AssociatedObjectId = 28 },
            new M.MeasurementModels.MeasurementGraphStreamAxisInfo { Id = 2, Name = "Zs", StreamId = 1, ValueDataTypeId = 6, AssociatedObjectTypeId = (int)AssociatedObjectType.MeasurementResult, AssociatedObjectId = 1 });

        // EnumValue holds the GeneralStatus int, the same number that is the Id of that status in
        // the status table.
        Write(new R.Measurement.MeasurementInspectionDataTypePredefinedValueInfo(),
            new M.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo { Id = 1, Name = "Pass", EnumValue = (int)GeneralStatus.Pass },
            new M.MeasurementModels.MeasurementInspectionDataTypePredefinedValueInfo { Id = 2, Name = "Fail", EnumValue = (int)GeneralStatus.Fail });
        // Data type 1 offers the two predefined values 1 and 2.
        Write(new R.Measurement.MeasurementInspectionDataTypeInfo(), new M.MeasurementModels.MeasurementInspectionDataTypeInfo { Id = 1, Name = "Pass/Fail", PredefinedValueInfoIds = new() { 1, 2 } });
        // The visual inspection uses data type 1, so its answers are Pass or Fail.
        Write(new R.Measurement.MeasurementInspectionInfo(), new M.MeasurementModels.MeasurementInspectionInfo { Id = 1, Name = "Visual inspection", DataTypeId = 1, IsVisible = true, MeasurementInspectionTypeId = (int)MeasurementInspectionType.VisualTest, RegionInfoList = Europe(), InstrumentSupportInfoList = Support() });
        // German name of inspection 1.
        Write(new R.Translation.InspectionsInfo(), Tran<Tr.InspectionsInfo>(1, 1, "Sichtprüfung"));

        // MaskValue gives each type its own bit (1 and 2). ValueTypeId and Unit say what the fuse
        // rows tabulate: gG gives a short-circuit current in A, B gives a loop impedance in Ω.
        Write(new R.Fuse.FuseTypeInfo(),
            new M.FuseModels.FuseTypeInfo { Id = 1, Name = "gG", MaskValue = 1, ValueTypeId = (int)FuseValueType.ShortCircuitCurrent, Unit = "A" },
            new M.FuseModels.FuseTypeInfo { Id = 2, Name = "B", MaskValue = 2, ValueTypeId = (int)FuseValueType.LoopImpedance, Unit = "Ω" });
        // Numbers are stored as strings. Value is in the unit of the fuse's type: gG 16 A at 0.4 s
        // gives 80 A, gG 20 A gives 110 A, and B 16 A gives 2.73 Ω.
        Write(new R.Fuse.FuseInfo(),
            new M.FuseModels.FuseInfo { Id = 1, Name = "gG 16 A", FuseTypeId = 1, RatedCurrent = "16", DisconnectionTime = "0.4", Value = "80", RegionInfoList = Europe() },
            new M.FuseModels.FuseInfo { Id = 2, Name = "gG 20 A", FuseTypeId = 1, RatedCurrent = "20", DisconnectionTime = "0.4", Value = "110", RegionInfoList = Europe() },
            new M.FuseModels.FuseInfo { Id = 3, Name = "B 16 A", FuseTypeId = 2, RatedCurrent = "16", DisconnectionTime = "0.4", Value = "2.73", RegionInfoList = Europe() });
    }
}
