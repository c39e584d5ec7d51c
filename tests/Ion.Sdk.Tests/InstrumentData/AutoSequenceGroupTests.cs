/*
 * Tests auto-sequence group jobs over an Ethernet channel to the StandIn process in IPP mode.
 * WithGroupAsync writes group G1's main.xml into the StandIn store, generated from an Idi group
 * converted to Ici. Each test then opens its own channel to list, download, select or delete that
 * group. The upload test only checks that an unknown region or instrument variant is refused.
 */
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Communication.Atmpx;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Idi;
using Ion.Sdk.Tests.Instruments;
using Xunit;

namespace Ion.Sdk.Tests.InstrumentData;

// Auto-test groups over IPP. The instrument holds group G1 as the XML the code generates for a group built with 004's
// classes; the upload itself stops in the checksum step, whose strings the code hides (XmlHelpers.ComputeChecksum).
public class AutoSequenceGroupTests
{
    /// <summary>
    /// The StandIn configuration: IPP mode, raw instrument properties keyed by number, a PV module
    /// limit of 20 and a PV module row value; other tests replace parts of it, such as "IT-S" or
    /// the limit.
    /// </summary>
    internal const string IppInstrument = """{"mode":"ipp","properties":{"20":"SIM-1","13":"7.18.1700","14":"IT-S"},"maxPvModules":20,"pvModuleRow":3}""";

    [Fact]
    public async Task GroupsOnTheInstrumentAreListedByName()
    {
        using var standIn = await WithGroupAsync();
        using var channel = await OpenAsync(standIn);

        Assert.Equal("G1", Assert.Single(await channel.GetAutoSequenceGroups()).Name);
    }

    [Fact]
    public async Task AGroupDownloadsIntoAnIdiGroupWithItsHeaderAndTree()
    {
        using var standIn = await WithGroupAsync();
        using var channel = await OpenAsync(standIn);

        var group = await channel.DownloadAutoSequenceGroup(Assert.Single(await channel.GetAutoSequenceGroups()));

        // The region ids come from Group(1, 11) through the stored XML: master 1, child 11.
        Assert.Equal(("G1", "group-guid", 1u, 11u), (group.Name, group.Guid, group.MasterRegionId, group.ChildRegionId));
        Assert.Equal("Outer", Assert.Single(group.TreeView.Children).Name);
    }

    [Fact]
    public async Task SelectingAGroupTellsWhetherTheInstrumentHasIt()
    {
        using var standIn = await WithGroupAsync();
        using var channel = await OpenAsync(standIn);

        Assert.True(await channel.SelectAutoSequenceGroup("G1"));
        Assert.False(await channel.SelectAutoSequenceGroup("G2"));
    }

    [Fact]
    public async Task ADeletedGroupIsGoneAndCanBeNeitherDeletedNorDownloadedAgain()
    {
        using var standIn = await WithGroupAsync();
        using var channel = await OpenAsync(standIn);
        var info = Assert.Single(await channel.GetAutoSequenceGroups());

        Assert.True(await channel.DeleteAutoSequenceGroup(info));

        // Deleting removes the group's folder from the store, and the listing is empty afterwards.
        Assert.False(Directory.Exists(standIn.StorePath(@".\__MOS__\autotest\G1")));
        Assert.Empty(await channel.GetAutoSequenceGroups());
        // A second delete answers false rather than throwing, while downloading the missing group
        // throws.
        Assert.False(await channel.DeleteAutoSequenceGroup(info));
        await Assert.ThrowsAsync<InstrumentChannelCommunicationException>(() => channel.DownloadAutoSequenceGroup(info));
    }

    [Fact]
    public async Task UploadRefusesARegionOrAnInstrumentTheCatalogueDoesNotHold()
    {
        using var standIn = new StandIn(IppInstrument);
        using var unknown = new StandIn(IppInstrument.Replace("IT-S", "XX-9"));
        using var channel = await OpenAsync(standIn);
        using var unknownChannel = await OpenAsync(unknown);

        // 99 is a child region the catalogue doesn't hold; the other channel's variant code "XX-9"
        // is unknown, so its refusal comes with the valid region 1 and 11.
        await Assert.ThrowsAsync<UnsupportedRegionException>(() => channel.UploadAutoSequenceGroup(Group(1, 99)));
        await Assert.ThrowsAsync<UnsupportedInstrumentException>(() => unknownChannel.UploadAutoSequenceGroup(Group(1, 11)));
    }

    internal static Task<InstrumentChannelTaskSource> OpenAsync(StandIn standIn) =>
        Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);

    /// <summary>
    /// A minimal group with a fixed guid, the given regions and one folder node named Outer, made
    /// from a string by cast.
    /// </summary>
    private static AutoSequenceGroup Group(uint master, uint child)
    {
        var group = new AutoSequenceGroup { Guid = "group-guid" };
        group.SetRegions(master, child);
        group.TreeView.Children.Add((FolderAutoSequenceTreeViewNode)"Outer");
        return group;
    }

    // An instrument whose store holds group G1, written as the code generates a group's main XML.
    private static async Task<StandIn> WithGroupAsync()
    {
        var standIn = new StandIn(IppInstrument);
        // The XML is produced from the Ici form of the group and saved where the instrument keeps
        // group G1.
        var group = await ((IObjectInitializer<IciAutoSequenceGroup>)Group(1, 11)).ToObjectAsync();
        Directory.CreateDirectory(standIn.StorePath(@".\__MOS__\autotest\G1"));
        XmlHelpers.CreateDocument(await AtmpxTranslator.GenerateAutotestTemplateAsync(group)).Save(standIn.StorePath(@".\__MOS__\autotest\G1\main.xml"));
        return standIn;
    }
}
