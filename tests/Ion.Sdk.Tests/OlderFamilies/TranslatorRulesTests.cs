/*
 * Checks how the MI3295 and MI3309 translators turn instrument text into projects and structure
 * objects, and how MI3295 refuses to build upload lines for an object the instrument cannot hold.
 * Download lines are written by hand, with WithCrc sealing each one. They are fed either through
 * Compile's three named buffers or straight into the MI3309 header parser. A failure surfaces as a
 * TranslateException or as a returned error record, and the tests read the TranslateErrors value
 * from either. Smaller checks cover instrument info parsing, value-and-unit splitting, code page
 * choice and the MI3309 auto test name round trip.
 */
using System.Text;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.MI3295.Translator;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using Xunit;

namespace Ion.Sdk.Tests.OlderFamilies;

// The MI3295 and MI3309 translators on the lines a download hands them, and MI3295's on the projects an upload hands it.
public class TranslatorRulesTests
{
    /// <summary>
    /// Seals a line as ';!' followed by the CRC-16 of the line's UTF-8 bytes in four upper-case hex
    /// digits, so the CRC covers only the text before the marker.
    /// </summary>
    private static string WithCrc(string line) => line + ";!" + new Crc16().CalculateCrc16(Encoding.UTF8.GetBytes(line)).ToString("X4");

    /// <summary>
    /// Hands Compile three buffers named results, names and instrumentData, each a UTF-8 byte copy
    /// of its text, and returns the project Compile builds from them.
    /// </summary>
    private static IciProject Compile(string results, string names) => new Mi3295MainProjectTranslator().Compile(new List<IciProjectResource>
    {
        new IciProjectResource.Buffer("results", "", Encoding.UTF8.GetBytes(results)),
        new IciProjectResource.Buffer("names", "", Encoding.UTF8.GetBytes(names)),
        // The catalogue's variant code, as the catalogue holds no MI3295 variant.
        new IciProjectResource.Buffer("instrumentData", "", Encoding.UTF8.GetBytes("14.IT-S\r6.SLOVENSKO\r4.1.0")),
    });

    [Fact]
    public void BuildsTheLocationsFromResultAndNameLines()
    {
        // Two P result lines, with a D line after the first and a CR CR LF run before the second,
        // should give two locations. The one S name line carries location number 1, and its 4142
        // field is expected back as the Guid AB on the first location.
        var project = Compile(
            WithCrc("P;1;0;0;38;0;0") + "\r" + WithCrc("D;02;03;2024;09;05;07;G1") + "\r\r\n" + WithCrc("P;2;0;0;38;0;0") + "\r",
            WithCrc("S;1;0;0;38;Site;4142") + "\r");

        // Single() fails unless exactly one top structure object holds the locations.
        var locations = project.StructureObjects.Single().Children;
        Assert.Equal(2, locations.Count);
        Assert.Equal((36, "AB"), (locations[0].StructureObjectId, locations[0].Guid));
        Assert.Equal(36, locations[1].StructureObjectId);
    }

    [Fact]
    public void RefusesANameLineWhoseCrcIsWrong()
    {
        // The result line is sealed correctly, so the CRC error points at the name line, whose
        // ';!0000' does not match its text.
        var error = Assert.Throws<TranslateException>(() => Compile(WithCrc("P;1;0;0;38;0;0") + "\r", "S;1;0;0;38;Site;4142;!0000\r"));
        Assert.Equal(TranslateErrors.ParsingCrcError, error.Errors.Single().Error);
    }

    [Fact]
    public async Task GivesNoUploadLinesForAnObjectTheInstrumentCannotHold()
    {
        var germany = new Region(1, 11);
        var workspace = Workspace.Create("Plant 1", germany);
        var building = EmptyStructureObject.Create(1, germany);
        // The 22-character name is what this test counts on the instrument being unable to hold.
        building.Parameters.Get("Name").Set("A name of 22 letters..");
        workspace.StructureObjects.Add(building);
        // Converting the workspace yields an IciProject; an empty instrument is then added before
        // the upload conversion runs.
        var project = await ((IObjectInitializer<IciProject>)workspace).ToObjectAsync();
        project.Instruments.Add(new Ion.Sdk.Ici.Data.IciInstrument());

        // Only that some error is reported is checked, not which one.
        var error = Assert.Throws<TranslateException>(() => new Mi3295MainProjectTranslator().Decompile(project));
        Assert.NotEmpty(error.Errors);
    }

    // The instrument's info lines, the values with units and the code pages a Turkish, a Spanish and a British instrument name.
    [Fact]
    public void ReadsInstrumentLinesValuesWithUnitsAndTheTurkishCodePage()
    {
        // The 14. value gives the profile code and the 2: value the name, each with its prefix
        // stripped.
        var instrument = Ion.Sdk.Ici.Communication.Standard.Factories.InstrumentFactory.ParseFromMwhValues(new[] { "14.IT-S", "2:A" });
        Assert.Equal(("IT-S", "A"), (instrument.ProfileCode, instrument.Name));

        // GetValueAndUnit splits at the space, GetDataValueWithUnit puts a colon between number
        // and unit, and AddUnitIfMissing appends the unit to a bare number.
        Assert.Equal(("12.3", "V"), ValueAndUnitHandler.GetValueAndUnit("12.3 V"));
        Assert.Equal("230:V", ValueAndUnitHandler.GetDataValueWithUnit("230V"));
        Assert.Equal("230V", ValueAndUnitHandler.AddUnitIfMissing("230", "V"));

        // All three strings begin with Win-1252, yet the TR suffix gives code page 1254, so the
        // country suffix decides the encoding.
        Assert.Equal(1254, StandardInstrumentCommands.GetEncoding("Win-1252/WEC/TR").CodePage);
        Assert.Equal(1252, StandardInstrumentCommands.GetEncoding("Win-1252/WEC/ES").CodePage);
        Assert.Equal(1252, StandardInstrumentCommands.GetEncoding("Win-1252/WEC/GB").CodePage);
    }

    [Fact]
    public void Mi3309BuildsAnApplianceFromItsHeaderLines()
    {
        var translator = new Mi3309MainProjectTranslator();
        // Each header line starts with its number, and none carries a '*' CRC suffix; the parser
        // accepts them as written.
        var header = "1;Operator\r2;02;03;2024;09;05;07\r3;G-1;x;C-7;y;ID-3;Drill;Store\r14;02;03;2025";

        // The returned value is the error record; the appliance comes back through the out
        // parameter.
        var error = translator.ParseToStructureObjectWithMeasurements(header, new Ion.Sdk.Ici.Data.IciInstrument(), 0, 0, out var appliance, new List<MeasurementTranslateError>());

        // When the parse fails, the message shows the exception and the notes.
        Assert.True(error.Error == TranslateErrors.NoError, error.Exception?.ToString() + error.Notes);
        Assert.Equal((42, "G-1"), (appliance.StructureObjectId, appliance.Guid));
        Assert.Equal(new[] { "G-1", "ID-3", "Drill", "Store", "Operator" },
            appliance.Parameters.Cast<Ion.Sdk.Ici.Data.Common.IciBaseParameterWithGeneralValue>().Where(p => new[] { 64, 194, 195, 212, 259 }.Contains(p.ParameterId)).Select(p => p.Value));
        // No header field holds 12, so parameter 215 is worked out by the translator rather than
        // copied from a field.
        Assert.Contains(appliance.Parameters.Cast<Ion.Sdk.Ici.Data.Common.IciBaseParameterWithGeneralValue>(), p => p.ParameterId == 215 && p.Value == "12");
    }

    [Fact]
    public void Mi3309RefusesAHeaderLineWhoseCrcIsWrong()
    {
        // A '*00' suffix is read as the line's CRC, and 00 does not match the line.
        var error = new Mi3309MainProjectTranslator().ParseToStructureObjectWithMeasurements("1;Operator*00", new Ion.Sdk.Ici.Data.IciInstrument(), 0, 0, out _, new List<MeasurementTranslateError>());

        Assert.Equal(TranslateErrors.ParsingCrcError, error.Error);
    }

    // The names of an MI3309 auto test group, past the ninth too, read back as they were written.
    [Fact]
    public void Mi3309AutoTestNamesReadBackAsWritten()
    {
        var names = Enumerable.Range(1, 10).Select(i => "Drill " + i).ToList();
        // Encode returns groups of lines, which are flattened into one list before decoding.
        var lines = new MI3309AutoTestEncoder(names.Select(n => new Ion.Sdk.Ici.Data.InstrumentSpecific.Delta.DeltaAutoTest { Name = n }).ToList()).Encode();

        Assert.Equal(names, new MI3309AutoTestDecoder(lines.SelectMany(l => l).ToList()).Decode().Select(a => a.Name));
    }
}
