/*
 * Runs the older-family jobs against a StandIn in its text mode: info, presence, licence and
 * workspace listing for each profile code, downloading stored result records with good and bad
 * CRCs, uploading a workspace, refusing an unsupported object and reading a module limit. Start
 * builds the StandIn's JSON config from a profile code and a crc setting.
 * Channel.Ethernet.OpenAsync picks the channel from that profile code, while OpenAs builds one by
 * hand from a raw IPP connection and the info a StandardGetInstrumentInfoWorker reads. Tests write
 * the store's results.txt or names.txt before opening a channel and check them after the jobs run.
 */
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Ipp;
using Ion.Sdk.Ici.Communication.Standard;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3108;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;
using Ion.Sdk.Tests.Instruments;
using Xunit;

namespace Ion.Sdk.Tests.OlderFamilies;

// The jobs of the older families against the stand-in in its textual mode. MI3295, MI3309 and MI3310 are picked by
// their profile codes; MI3102 and MI3108 can't be (their profile tables are hidden), so their channels are made here
// over the same connection, with the catalogue's variant code "IT-S" as the profile code.
public class InstrumentJobsTests
{
    /// <summary>
    /// Every workspace and structure object that WorkspaceWith creates uses this region.
    /// </summary>
    private static readonly Region Germany = new Region(1, 11);

    /// <summary>
    /// The profile code goes in under property 14, the key whose raw value the info test reads
    /// back, and the crc setting is copied into the config as given.
    /// </summary>
    private static StandIn Start(string profileCode, string crc = "") =>
        new StandIn("{\"mode\":\"text\",\"properties\":{\"14\":\"" + profileCode + "\",\"6\":\"SLOVENSKO\",\"4\":\"1.0\"},\"codePage\":1250,\"crc\":\"" + crc + "\"}");

    /// <summary>
    /// Reads the info with the standard worker first because the channel constructors take both the
    /// connection and the info; wrapping the channel in an InstrumentChannelTaskSource gives it the
    /// same type that OpenAsync returns.
    /// </summary>
    private static async Task<InstrumentChannelTaskSource> OpenAs(StandIn standIn, Func<IppConnection, InstrumentInfo, InstrumentChannel> create)
    {
        var connection = IppTools.CreateAndOpenIppConnection(new EthernetIppLink("127.0.0.1", standIn.Port), new ChannelAddress(3000, 3000, 2));
        var info = await new StandardGetInstrumentInfoWorker(connection, null).ExecuteAsync();
        return new InstrumentChannelTaskSource(create(connection, info));
    }

    /// <summary>
    /// Always makes a building with id 1 named Hall; any other id adds one child with that id and
    /// name beneath it, while id 1 adds nothing, so the name may be null.
    /// </summary>
    private static Workspace WorkspaceWith(int structureObjectId, string name)
    {
        var workspace = Workspace.Create("Plant 1", Germany);
        var building = EmptyStructureObject.Create(1, Germany);
        building.Parameters.Get("Name").Set("Hall");
        workspace.StructureObjects.Add(building);
        if (structureObjectId != 1)
        {
            var child = EmptyStructureObject.Create(structureObjectId, Germany);
            child.Parameters.Get("Name").Set(name);
            building.Children.Add(child);
        }
        return workspace;
    }

    [Theory]
    [InlineData("OMICRON-MEPPA")]
    [InlineData("DeltaPAT")]
    [InlineData("OMICRON VirtualAT")]
    public async Task ReadsInfoPresenceLicenceAndWorkspaces(string profileCode)
    {
        using var standIn = Start(profileCode);
        using var channel = await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);
        var info = await channel.GetInstrumentInfo();
        // Property 14 comes back unchanged among the raw properties, showing the channel read it
        // from the instrument.
        Assert.Contains(info.GetAllRawProperties(), p => p.Key == 14 && p.Value == profileCode);
        Assert.True(await channel.IsOnline());
        Assert.True(await channel.IsLicensed());
        // Each profile lists exactly one workspace, even though nothing was written to the store.
        Assert.Single(await channel.GetWorkspaces());
    }

    [Fact]
    public async Task Mi3310DownloadsTheStoredResultsWithTheirCrcs()
    {
        // Two records separated by an empty line, the second with two data lines, with crc set to
        // "_"; the test only checks that the download succeeds and returns a workspace.
        using var standIn = Start("OMICRON VirtualAT", "_");
        File.WriteAllLines(Path.Combine(standIn.Store, "results.txt"),
            new[] { "TL-CHECK1", "#MI3102;BOOK_A;2", "`;1", "OK", "", "TL-CHECK1", "#MI3102;3;4", "#MI3102;5;6", "`;2", "OK" });
        using var channel = await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);
        var workspace = (await channel.GetWorkspaces()).Single();

        Assert.NotNull(await channel.DownloadWorkspace(workspace));
    }

    [Fact]
    public async Task Mi3309DownloadsEachStoredRecordAsAnAppliance()
    {
        using var standIn = Start("DeltaPAT");
        // One record whose fields G1, Drill, Workshop and Ann reappear in the downloaded
        // appliance's parameters.
        File.WriteAllLines(Path.Combine(standIn.Store, "results.txt"),
            new[] { "TL-CHECK1", "#MI3102;1", "1;Ann", "2;13;12;2026;10;30;0", "3;G1;x;C1;x;ID1;Drill;Workshop", "`;1", "OK" });
        using var channel = await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);

        var workspace = await channel.DownloadWorkspace((await channel.GetWorkspaces()).Single());

        // The download gives one top-level structure object holding the record as its only child,
        // an appliance with base id 42.
        var appliance = workspace.StructureObjects.Single().Children.Single();
        Assert.Equal((42, "G1", "Drill", "Workshop", "Ann"), (appliance.BaseId, appliance.Parameters.Get("Appliance_Guid").Value.GetText(),
            appliance.Parameters.Get("Appliance_Name").Value.GetText(), appliance.Parameters.Get("Appliance_Location").Value.GetText(), appliance.Parameters.Get("User").Value.GetText()));
    }

    [Fact]
    public async Task DownloadFailsOnAResultLineWhoseCrcIsWrong()
    {
        using var standIn = Start("OMICRON VirtualAT");
        // The header line carries a _0000 suffix, which the download rejects as a wrong CRC and
        // reports as a communication exception.
        File.WriteAllLines(Path.Combine(standIn.Store, "results.txt"), new[] { "TL-CHECK1_0000", "#MI3102;1;2", "`;1", "OK" });
        using var channel = await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);
        var workspace = (await channel.GetWorkspaces()).Single();

        await Assert.ThrowsAsync<InstrumentChannelCommunicationException>(() => channel.DownloadWorkspace(workspace));
    }

    [Fact]
    public async Task Mi3295UploadClearsTheMemoryAndSendsOneLinePerObject()
    {
        using var standIn = Start("OMICRON-MEPPA", ";!");
        // A result line is written first so the test can show that the upload empties results.txt.
        File.WriteAllLines(Path.Combine(standIn.Store, "results.txt"), new[] { "P;1;0;0;38;0;0" });
        using var channel = await Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);
        // Only the Hall building, so exactly one names line is expected.
        var workspace = WorkspaceWith(1, null);

        Assert.True(await channel.UploadWorkspace(workspace));
        var guid = workspace.StructureObjects.Single().Guid;
        // The line ends with the object's Guid text, each character written as two uppercase hex
        // digits of its character code.
        Assert.Equal(new[] { "1;0;0;1;Hall;" + string.Concat(guid.Select(c => ((int)c).ToString("X2"))) },
            File.ReadAllLines(Path.Combine(standIn.Store, "names.txt")));
        Assert.Empty(File.ReadAllLines(Path.Combine(standIn.Store, "results.txt")));
    }

    [Fact]
    public async Task Mi3102UploadRefusesAnObjectTheInstrumentCannotHoldAndKeepsItsMemory()
    {
        using var standIn = Start("IT-S", "_");
        // A line that must still be there after the refused upload.
        File.WriteAllLines(Path.Combine(standIn.Store, "names.txt"), new[] { "kept" });
        using var channel = await OpenAs(standIn, (connection, info) => new Mi3102InstrumentChannel(connection, info));

        // Object id 11 under the building can't be translated for this channel; the inner
        // TranslateException lists the errors, ObjectNotSupported among them.
        var error = await Assert.ThrowsAsync<InstrumentChannelCommunicationException>(() => channel.UploadWorkspace(WorkspaceWith(11, "Board 1")));
        Assert.Contains(((TranslateException)error.InnerException).Errors,
            e => e.Error == TranslateErrors.ObjectNotSupported);
        // names.txt still holds only the seeded line, so the refusal leaves the instrument's
        // memory as it was.
        Assert.Equal(new[] { "kept" }, File.ReadAllLines(Path.Combine(standIn.Store, "names.txt")));
    }

    [Fact]
    public async Task Mi3108AllowsTwentyPvModules()
    {
        using var standIn = Start("IT-S", ";!");
        using var channel = await OpenAs(standIn, (connection, info) => new Mi3108InstrumentChannel(connection, info));

        // The channel reports 20 as its maximum number of PV modules.
        Assert.Equal(20, await channel.GetMaxPvModulesAllowed());
    }
}
