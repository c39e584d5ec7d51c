/*
 * Tests of the bundled catalogue as callers see it: the order and contents of every table, single
 * and list lookups through the async API, links from one catalogue object to the objects it refers
 * to, text in a chosen language, child regions, and how unknown ids, names and types are answered.
 * Lists are compared in full and in order, so any change to the catalogue data or to the order in
 * which it is handed out fails these tests. The two languages are taken from the catalogue itself
 * and passed to each text lookup.
 */
using Ion.Sdk.Ddr;
using Xunit;

namespace Ion.Sdk.Tests.Ddr;

// The catalogue as callers use it: DataDisplayInfos finds Ion.Sdk.DdrResources.dll beside Ion.Sdk.dll
// and reads the embedded blobs (001_IonSdkDdr/DdrResources/Data).
public class DataDisplayInfosTests
{
    /// <summary>
    /// Single fails the test if the catalogue holds no language with this id, or more than one.
    /// Every GetText and GetKeystring call below is given one of these two language objects.
    /// </summary>
    private static LanguageInfo English => DataDisplayInfos.LanguageInfoList.Single(l => l.Id == 0);
    private static LanguageInfo German => DataDisplayInfos.LanguageInfoList.Single(l => l.Id == 1);

    /// <summary>
    /// Turning the sequence into an array lets Assert.Equal compare it element by element, so both
    /// the names and their order are checked.
    /// </summary>
    private static string[] Names<T>(IEnumerable<T> items, Func<T, string> name) => items.Select(name).ToArray();

    [Fact]
    public void ListsEveryTable()
    {
        Assert.Equal(new[] { "English", "Deutsch" }, Names(DataDisplayInfos.LanguageInfoList, x => x.Name));
        // Region names repeat ("Appliances", "All" and "PV modules" each appear twice), so names
        // alone do not identify a region; by-name lookups on regions are only tested with names
        // that occur once.
        Assert.Equal(new[] { "Europe", "Americas", "Germany", "Austria", "USA", "Appliances", "Appliances", "All", "All", "PV modules", "PV modules" }, Names(DataDisplayInfos.RegionInfoList, x => x.Name));
        Assert.Equal(new[] { "Installation" }, Names(DataDisplayInfos.AreaGroupInfoList, x => x.Name));
        Assert.Equal(new[] { "Nothing", "Pass", "Fail", "Cancel", "Abort", "Empty" }, Names(DataDisplayInfos.GeneralStatusesInfoList, x => x.Name));
        Assert.Equal(new[] { "Installation tester" }, Names(DataDisplayInfos.InstrumentInfoList, x => x.Name));
        Assert.Equal(new[] { 1, 2, 3, 4 }, DataDisplayInfos.InstrumentVariantInfoList.Select(x => x.Id));
        Assert.Equal(new[] { "Text", "List", "Number", "Fuse", "Key values" }, Names(DataDisplayInfos.ParameterValueTypeInfoList, x => x.Name));
        Assert.Single(DataDisplayInfos.GraphValueTypeInfoList);
        Assert.Single(DataDisplayInfos.AxesValueTypeInfoList);
        // The first unit has an empty display value; it sits in the list like any other unit.
        Assert.Equal(new[] { "", "V", "A", "Ω", "s" }, Names(DataDisplayInfos.UnitInfoList, x => x.DisplayValue));
        Assert.Equal(new[] { -1, 1, 2 }, DataDisplayInfos.UnitPrefixInfoList.Select(x => x.Id));
        Assert.Equal(new[] { 1, 2, 3, 64, 194, 195, 212, 215, 255, 257, 259, 261 }, DataDisplayInfos.ParameterInfoList.Select(x => x.Id));
        Assert.Equal(new[] { 1, 11, 35, 42 }, DataDisplayInfos.StructureObjectInfoList.Select(x => x.Id));
        Assert.Empty(DataDisplayInfos.ProfileParameterInfoList);
        Assert.Empty(DataDisplayInfos.OptionalParameterInfoList);
        // The ids are not sorted (107 and 108 come before 32), which shows that lists are handed
        // out in stored order, not ordered by id.
        Assert.Equal(new[] { 28, 29, 30, 107, 108, 32, 345, 377, 378, 379, 380, 381, 382, 383, 384 }, DataDisplayInfos.MeasurementParameterInfoList.Select(x => x.Id));
        Assert.Equal(new[] { "Zs", "Ik", "U" }, Names(DataDisplayInfos.MeasurementResultInfoList, x => x.Name));
        Assert.Equal(new[] { 13, 14 }, DataDisplayInfos.MeasurementResultLimitInfoList.Select(x => x.Id));
        Assert.Single(DataDisplayInfos.MeasurementGraphInfoList);
        Assert.Single(DataDisplayInfos.MeasurementGraphStreamInfoList);
        Assert.Equal(new[] { "Loop impedance", "Voltage" }, Names(DataDisplayInfos.Measurement.GetList<MeasurementInfo>(), x => x.Name));
        Assert.Single(DataDisplayInfos.MeasurementInspectionInfoList);
        Assert.Single(DataDisplayInfos.MeasurementInspectionDataTypeInfoList);
        Assert.Equal(2, DataDisplayInfos.MeasurementInspectionDataTypePredefinedValueInfoList.Count());
        Assert.Equal(new[] { "gG", "B" }, Names(DataDisplayInfos.FuseTypeInfoList, x => x.Name));
        // Fuse values are kept as strings, so "2.73" is compared as text and not as a number.
        Assert.Equal(new[] { "80", "110", "2.73" }, Names(DataDisplayInfos.FuseInfoList, x => x.Value));
        Assert.Empty(DataDisplayInfos.SoGenericGroupInfoList);
        Assert.Equal("1.0.0", DataDisplayInfos.VersionInfo);
    }

    [Fact]
    public async Task LooksUpByIdIdsNameAndNames()
    {
        Assert.Equal("Voltage", (await DataDisplayInfosAsync.GetMeasurementInfoById(2)).Name);
        // The ids are asked for as 2, 1 but come back as 1, 2: the result follows catalogue order,
        // not request order.
        Assert.Equal(new[] { 1, 2 }, (await DataDisplayInfosAsync.GetMeasurementInfoListByIds(new List<int> { 2, 1 })).Select(x => x.Id));
        Assert.Equal(1, (await DataDisplayInfosAsync.GetMeasurementInfoByName("Loop impedance")).Id);
        Assert.Equal(new[] { 2 }, (await DataDisplayInfosAsync.GetMeasurementInfoListByNames("Voltage")).Select(x => x.Id));
        Assert.Equal("Deutsch", (await DataDisplayInfosAsync.GetLanguageInfoByName("Deutsch")).Name);
        Assert.Equal("Ω", (await DataDisplayInfosAsync.GetUnitInfoById(3)).DisplayValue);
        // The same holds for names: "Ampere", "Volt" come back as Volt, Ampere.
        Assert.Equal(new[] { "Volt", "Ampere" }, (await DataDisplayInfosAsync.GetUnitInfoListByNames("Ampere", "Volt")).Select(x => x.Name));
        Assert.Equal(11, (await DataDisplayInfosAsync.GetStructureObjectInfoByName("Distribution board")).Id);
        Assert.Equal(29, (await DataDisplayInfosAsync.GetMeasurementParameterInfoById(29)).Id);
        Assert.Equal("Ik limit", (await DataDisplayInfosAsync.GetMeasurementResultLimitInfoById(13)).Name);
        Assert.Equal(new[] { 1, 2 }, (await DataDisplayInfosAsync.GetFuseInfoListByFuseTypeId(1)).Select(x => x.Id));
        Assert.Equal(FuseValueType.LoopImpedance, (await DataDisplayInfosAsync.GetFuseTypeInfoById(2)).ValueType);
        Assert.Equal("Installation tester Plus", (await DataDisplayInfosAsync.InstrumentVariantGetById(2)).Name);
        Assert.Equal("1.0.0", (await DataDisplayInfosAsync.GetVersionInfo()).Version);
        Assert.Equal(6, (await DataDisplayInfosAsync.GetAllGeneralStatusInfos()).Count());
        Assert.Equal(new[] { 1, 2 }, (await DataDisplayInfosAsync.GetMeasurementGraphStreamAxisInfoForStream(1)).Select(a => a.Id));
    }

    [Fact]
    public void MovesBetweenRelatedObjects()
    {
        // Navigation is tested through the interface, so the links below must be reachable without
        // casting to the concrete class.
        IMeasurementInfo measurement = DataDisplayInfos.MeasurementInfoList.Single(m => m.Id == 1);
        // Measurement 1 uses only four of the fifteen measurement parameters, in stored order.
        Assert.Equal(new[] { 28, 29, 107, 108 }, measurement.ParameterInfoList.Select(p => p.Id));
        Assert.Equal(new[] { "Zs", "Ik" }, measurement.ResultInfoList.Select(r => r.Name));
        var limit = measurement.ResultLimitWithComparerInfoList.Single();
        // Result 2 (Ik) is held against limit 13 with the comparer ">". The tuple checks all three
        // parts in a single assertion.
        Assert.Equal((13, 2, ">"), (limit.LimitInfo.Id, limit.ResultInfo.Id, limit.Comparer));
        // The script names members by a letter and an id: P29 and P28 match parameters of this
        // measurement and L13 matches its limit.
        Assert.Equal("Divide(\"P29\", \"P28\", \"L13\")", measurement.FormulaInfoList.Single().Script);
        Assert.Equal(new[] { "Europe", "Germany", "Austria" }, measurement.RegionInfoList.Select(r => r.Name));

        var parameter = measurement.ParameterInfoList.First();
        // The first parameter is 28. Its value type, unit and prefix are each resolved to
        // catalogue objects rather than left as ids.
        Assert.Equal(("Number", "A", -1), (parameter.ValueDataType.Name, parameter.Unit.DisplayValue, parameter.UnitPrefix.Id));
        Assert.Single(parameter.InstrumentSupportInfoList);
        var values = DataDisplayInfos.MeasurementParameterInfoList.Single(p => p.Id == 30).ValueInfoList;
        // Keystrings are read in English. Only the first value, "230", is marked as the default.
        Assert.Equal(new[] { ("230", true), ("400", false) }, values.Select(v => (v.GetKeystring(English), v.IsDefaultValue)));

        var axes = measurement.GraphInfoList.Single().StreamInfoList.Single().AxisInfoList.ToList();
        // AssociatedObject is untyped. Assert.IsType requires the exact runtime type, so axis 0
        // must resolve to a parameter (28) and axis 1 to a result (1).
        Assert.Equal(28, Assert.IsType<ParameterInfo>(axes[0].AssociatedObject).Id);
        Assert.Equal(1, Assert.IsType<MeasurementResultInfo>(axes[1].AssociatedObject).Id);

        var board = DataDisplayInfos.StructureObjectInfoList.Single(s => s.Id == 11);
        // The distribution board (11) has one parent, structure object 1.
        Assert.Equal(1, board.ParentInfoList.Single().StructureObjectId);
        Assert.Equal(new[] { "Name", "Earthing system" }, board.ParameterInfoList.Select(p => p.Name));
        // The naming parameter is id 1, which is "Name", the first entry in the board's parameter
        // list.
        Assert.Equal(1, board.ObjectNamingParameterInfo.Id);
        // Last() is "Earthing system", so its values are the earthing types.
        Assert.Equal(new[] { "TN", "TT" }, board.ParameterInfoList.Last().ValueInfoList.Select(v => v.GetKeystring(English)));

        Assert.Equal(new[] { 1, 2 }, DataDisplayInfos.InstrumentInfoList.Single().VariantInfoList.Select(v => v.Id));
        Assert.Equal(FuseValueType.ShortCircuitCurrent, DataDisplayInfos.FuseInfoList.First().FuseType.ValueType);
        // Predefined values carry a plain enum value, 1 and 2, rather than an id.
        Assert.Equal(new[] { 1, 2 }, DataDisplayInfos.MeasurementInspectionInfoList.Single().DataTypeInfo.PredefinedValueInfoList.Select(v => v.EnumValue));
    }

    [Fact]
    public void GivesTextInALanguage()
    {
        var measurements = DataDisplayInfos.MeasurementInfoList.ToList();
        // One object answers in either language, depending on the language passed in.
        Assert.Equal(("Loop impedance", "Schleifenimpedanz"), (measurements[0].GetText(English), measurements[0].GetText(German)));
        // Measurement 2 has no English text, and GetText gives null instead of falling back to
        // Name.
        Assert.Null(measurements[1].GetText(English));

        var parameters = DataDisplayInfos.MeasurementParameterInfoList.ToList();
        Assert.Equal("Nennstrom der Sicherung", parameters[0].GetText(German));
        // GetText returns whatever is stored for German, even when that text is the same as the
        // English wording.
        Assert.Equal("Fuse current", parameters[1].GetText(German));
        Assert.Equal(new[] { "230 V", "400 V (Drehstrom)" }, parameters[2].ValueInfoList.Select(v => v.GetText(German)));

        // Regions with no German wording of their own, such as "Americas" and "USA", still come
        // back as text and not as null.
        Assert.Equal(new[] { "Europa", "Americas", "Deutschland", "Österreich", "USA" }, DataDisplayInfos.RegionInfoList.Take(5).Select(r => r.GetText(German)));
        // Languages have texts too: the German language object, read in English, gives "German".
        Assert.Equal("German", German.GetText(English));
        Assert.Equal("Verteiler", DataDisplayInfos.StructureObjectInfoList.Single(a => a.Id == 11).GetText(German));
        Assert.Equal("Erdungssystem", DataDisplayInfos.ParameterInfoList.Single(a => a.Id == 2).GetText(German));
        Assert.Equal("TT-System", DataDisplayInfos.ParameterInfoList.Single(a => a.Id == 2).ValueInfoList.Last().GetText(German));
        Assert.Equal("Sichtprüfung", DataDisplayInfos.MeasurementInspectionInfoList.Single().GetText(German));
    }

    [Fact]
    public async Task ListsChildRegionsOfARegion()
    {
        // Region 1 has two children; region 2 has one child (21), which is not among the names
        // listed here.
        Assert.Equal(new[] { "Germany", "Austria" }, (await DataDisplayInfosAsync.GetChildRegionInfos(1)).Select(r => r.Name));
        Assert.Equal(new[] { 21 }, (await DataDisplayInfosAsync.GetChildRegionInfos(2)).Select(r => r.Id));
        // A region with no children gives an empty sequence, not null.
        Assert.Empty(await DataDisplayInfosAsync.GetChildRegionInfos(11));
    }

    [Fact]
    public async Task UnknownIdOrNameGivesNothing()
    {
        // Single lookups answer an unknown id or name with null rather than throwing.
        Assert.Null(await DataDisplayInfosAsync.GetMeasurementInfoById(99));
        Assert.Null(await DataDisplayInfosAsync.GetRegionInfoByName("Atlantis"));
        // List lookups drop unknown ids quietly, so 2 and 99 give just region 2.
        Assert.Equal(new[] { 2 }, (await DataDisplayInfosAsync.GetRegionInfoListByIds(new List<int> { 2, 99 })).Select(r => r.Id));
        Assert.Empty(await DataDisplayInfosAsync.GetLanguageInfoListByNames("Klingon"));
        Assert.Empty(await DataDisplayInfosAsync.GetFuseInfoListByFuseTypeId(99));
        Assert.Empty(await DataDisplayInfosAsync.GetMeasurementGraphStreamAxisInfoForStream(99));
        // Asking for a type the catalogue has no table for throws KeyNotFoundException, unlike the
        // id and name lookups above.
        Assert.Throws<KeyNotFoundException>(() => DataDisplayInfos.Measurement.GetList<string>());
    }
}
