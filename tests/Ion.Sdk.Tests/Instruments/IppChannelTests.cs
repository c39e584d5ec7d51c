/*
 * Drives the Ethernet instrument channel over IPP against a StandIn on a local port, configured by
 * the Config JSON. The tests cover licence upload, listing and deleting workspaces, failure once
 * the instrument goes away, a cancelled protocol version query, the text of replies and commands,
 * and the firmware update check. The constructor switches the shared Channel.Settings to XML
 * transfer before any channel opens. Each test opens and disposes its own StandIn and channel. The
 * firmware test also starts an update repository process and sends HTTP through it by setting
 * HTTP_PROXY.
 */
using System.Diagnostics;
using Ion.Sdk.Ici;
using Xunit;

namespace Ion.Sdk.Tests.Instruments;

// The IPP jobs against the instrument stand-in (and FirmwareUpdate against the update-repository stand-in).
public class IppChannelTests
{
    /// <summary>
    /// The value under 21, SIMCODE, is the folder name that the firmware test's manifest path and
    /// expected update URL use.
    /// </summary>
    private const string Config = """{"mode":"ipp","properties":{"20":"SIM-1","13":"7.18.1700","4":"2.1.7","14":"IT-S","16":"3","21":"SIMCODE"}}""";

    // The native project converter (cp_win) is not here: projects go over as XML.
    public IppChannelTests() => Channel.Settings.DataTransferMode = TransferMode.Xml;

    /// <summary>
    /// Every test but the offline one opens through here, with the same 3000, 3000, 2 arguments
    /// that ChannelAddress gets in the cancelled-query test.
    /// </summary>
    private static Task<InstrumentChannelTaskSource> Open(StandIn standIn) => Channel.Ethernet.OpenAsync("127.0.0.1", standIn.Port, 3000, 3000, 2);

    [Fact]
    public async Task AnUploadedKeyReachesTheInstrumentAndTheChannelStaysUnlicensed()
    {
        using var standIn = new StandIn(Config);
        using var channel = await Open(standIn);

        Assert.False(await channel.IsLicensed());
        // KEY-1 is accepted and v1; is refused, and the file check below shows that only the
        // accepted key reached the StandIn's store.
        Assert.True(await channel.UploadLicense("KEY-1"));
        Assert.False(await channel.UploadLicense("v1;"));

        Assert.Equal(new[] { "KEY-1" }, File.ReadAllLines(Path.Combine(standIn.Store, "licences.txt")));
        // The channel still reports itself unlicensed after a successful upload.
        Assert.False(await channel.IsLicensed());
    }

    [Fact]
    public async Task ListsDeletesAndMissesAWorkspace()
    {
        using var standIn = new StandIn(Config);
        // The folder is created in the StandIn's store before the channel opens, and its last
        // segment becomes the workspace name.
        Directory.CreateDirectory(standIn.StorePath(@".\__MOS__\proj\Plant 1"));
        using var channel = await Open(standIn);

        var workspace = Assert.Single(await channel.GetWorkspaces());
        Assert.Equal("Plant 1", workspace.Name);
        // Deleting removes the folder, so the listing is then empty, a second delete returns false
        // instead of throwing, and downloading the deleted workspace throws.
        Assert.True(await channel.DeleteWorkspace(workspace));

        Assert.Empty(await channel.GetWorkspaces());
        Assert.False(await channel.DeleteWorkspace(workspace));
        await Assert.ThrowsAsync<InstrumentChannelCommunicationException>(() => channel.DownloadWorkspace(workspace));
    }

    [Fact]
    public async Task AnInstrumentThatGoesOfflineFailsTheJobs()
    {
        var standIn = new StandIn(Config);
        var port = standIn.Port;
        // Opens with smaller settings, 1000, 1000, 1, then disposes the StandIn while the channel
        // is still open, so the calls below reach no instrument.
        var channel = await Channel.Ethernet.OpenAsync("127.0.0.1", port, 1000, 1000, 1);
        standIn.Dispose();

        // IsOnline reports false instead of throwing, the jobs throw a communication exception,
        // and a new open fails at channel creation.
        Assert.False(await channel.IsOnline());
        await Assert.ThrowsAsync<InstrumentChannelCommunicationException>(() => channel.GetInstrumentInfo(true));
        await Assert.ThrowsAsync<InstrumentChannelCommunicationException>(() => channel.GetWorkspaces());
        await Assert.ThrowsAsync<CommunicationChannelCreationException>(() => Channel.Ethernet.OpenAsync("127.0.0.1", port, 1000, 1000, 1));
        // Not a using declaration, because the StandIn has to be disposed while the channel is
        // still open.
        channel.Dispose();
    }

    // A canceled info query gives no protocol version, which the jobs that read it take as "not known".
    [Fact]
    public void ACanceledInfoQueryGivesNoProtocolVersion()
    {
        using var standIn = new StandIn(Config);
        var connection = Ion.Sdk.Ici.Communication.Ipp.IppTools.CreateAndOpenIppConnection(
            new Ion.Sdk.Ipp.EthernetIppLink("127.0.0.1", standIn.Port), new ChannelAddress(3000, 3000, 2));

        // The cancel callback returns true at once, so the query is cancelled and yields null.
        Assert.Null(Ion.Sdk.Ici.Communication.Ipp.IppTools.GetProtocolVersion(connection, () => true));
        connection.Close();
    }

    // The texts of IPP replies and commands: a value may hold colons, and dates go in English whatever the culture.
    [Fact]
    public void IppTextsKeepColonsInValuesAndEnglishMonthNames()
    {
        // Only the first colon of each semicolon-separated pair splits tag from value, so the
        // drive letter and the time keep their colons.
        var values = Ion.Sdk.Ici.Communication.TaggedValue.DeserializeValues("VALUE:C:\\data\\pv.bin;TIME:12:30").ToList();
        Assert.Equal(new[] { ("VALUE", "C:\\data\\pv.bin"), ("TIME", "12:30") }, values.Select(v => (v.Tag, v.Value)));

        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under German culture the command must still carry English month names; finally restores
        // the previous culture even when the assertion fails.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            var command = Ion.Sdk.Ici.Communication.Ipp.IppUtility.Commands.CreateSetDateTimeOnTheInstrumentCommand(new DateTime(2026, 3, 5, 14, 7, 0));
            Assert.EndsWith("DATE_TIME=5 Mar 2026  14:07", command.Serialize());
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async Task FirmwareUpdateReadsTheManifestThroughTheProxy()
    {
        // Builds the folder that the UpdateRepositoryStandIn process serves, with a manifest whose
        // Version 2.2.0 is the one asserted below.
        var folder = Directory.CreateTempSubdirectory("updates").FullName;
        Directory.CreateDirectory(Path.Combine(folder, "firmware", "SIMCODE"));
        File.WriteAllText(Path.Combine(folder, "firmware", "SIMCODE", "update.info"),
            "<Update><Product>ION.SDK</Product><Update>fw.bin</Update><ReleaseNotes>notes.txt</ReleaseNotes><Version>2.2.0</Version></Update>");
        var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "UpdateRepositoryStandIn.dll"), "0", folder })
            { RedirectStandardInput = true, RedirectStandardOutput = true };
        using var repository = Process.Start(start);
        // The process writes its port as its first output line, and that port becomes the
        // HTTP_PROXY port, so the update check's requests go to the local repository.
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + repository.StandardOutput.ReadLine());
        try
        {
            using var standIn = new StandIn(Config);
            using var channel = await Open(standIn);
            var update = await FirmwareUpdate.Check(await channel.GetInstrumentInfo());
            Assert.Equal((2, 2, 0), (update.Version.Major, update.Version.Minor, update.Version.Patch));
            // The URL joins the default base address, the firmware/SIMCODE folder and the
            // manifest's Update file name.
            Assert.Equal(DealerInfo.DefaultHttpUpdateRepositoryBaseUrl + "/firmware/SIMCODE/fw.bin", update.UpdateUrl);

            // With property 4 overridden to 2.2.0, the same value as the manifest's Version, Check
            // returns null.
            using var current = new StandIn(Config, "4=2.2.0");
            using var currentChannel = await Open(current);
            Assert.Null(await FirmwareUpdate.Check(await currentChannel.GetInstrumentInfo()));
        }
        finally
        {
            // Closes the process's standard input, then waits up to 3000 ms for it to exit before
            // deleting the folder.
            repository.StandardInput.Close();
            repository.WaitForExit(3000);
            Directory.Delete(folder, true);
        }
    }
}
