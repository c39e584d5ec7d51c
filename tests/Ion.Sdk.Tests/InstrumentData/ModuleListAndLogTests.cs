/*
 * Tests PV module, custom list and log jobs over an Ethernet channel to the StandIn process. Tests
 * seed or read the instrument's data files in the StandIn store with Channel.PvModule and
 * Channel.CustomList and compare them with what the channel downloads or uploads. DataFile maps an
 * instrument path into the store and creates its folder first. The last test gives the StandIn an
 * older property value and checks that each job answers with a default or throws with
 * OperationNotSupported inside.
 */
using System.IO.Compression;
using Ion.Sdk.Ici;
using Ion.Sdk.Idi;
using Ion.Sdk.Tests.Instruments;
using Xunit;
using static Ion.Sdk.Tests.FileChannels.PvModuleFileTests;
using static Ion.Sdk.Tests.InstrumentData.AutoSequenceGroupTests;

namespace Ion.Sdk.Tests.InstrumentData;

// PV modules, custom lists and logs over IPP: the instrument's PV and custom-list files (FlatBuffers) are read and
// written with the library's own file entries, its config folder holds the logs.
public class ModuleListAndLogTests
{
    /// <summary>
    /// Instrument-side paths, '\'-separated, which StorePath maps into the store.
    /// </summary>
    private const string PvFile = @".\__MOS__\data\pv_modules.bin", ListFile = @".\__MOS__\data\dataFromFile.bin";

    [Fact]
    public async Task TheMaximumOfPvModulesIsTheInstrumentsLimit()
    {
        using var standIn = new StandIn(IppInstrument);
        using var channel = await OpenAsync(standIn);

        // The limit is the maxPvModules value of the configuration.
        Assert.Equal(20, await channel.GetMaxPvModulesAllowed());
    }

    [Fact]
    public async Task PvModulesDownloadFromTheInstrumentsFile()
    {
        using var standIn = new StandIn(IppInstrument);
        using var channel = await OpenAsync(standIn);
        // With no file yet the download is empty rather than failing.
        Assert.Empty(await channel.DownloadPvModules());
        await Channel.PvModule.WriteAsync(new[] { await PvModuleAsync("16", "0.4"), await PvModuleAsync("20", "5") }, DataFile(standIn, PvFile));

        // Each module is compared in the Values form; both are module 32 with parameters 28 and 29
        // as written.
        Assert.Equal(new[] { "32[28=16;29=0.4]", "32[28=20;29=5]" }, (await channel.DownloadPvModules()).Select(Values));
    }

    [Fact]
    public async Task UploadedPvModulesReplaceTheInstrumentsFileUpToItsLimit()
    {
        // The limit is lowered to 2 to show the upload being cut off.
        using var standIn = new StandIn(IppInstrument.Replace("\"maxPvModules\":20", "\"maxPvModules\":2"));
        using var channel = await OpenAsync(standIn);
        // An older file with module 30 is written first, so the test can show that it is replaced
        // and not appended to.
        await Channel.PvModule.WriteAsync(await ModulesAsync(30), DataFile(standIn, PvFile));

        // Three modules against a limit of 2: the upload still answers true, and only the first
        // two remain.
        Assert.True(await channel.UploadPvModules(new[] { await PvModuleAsync("10", "0.4"), await PvModuleAsync("20", "5"), await PvModuleAsync("32", "1.5") }));

        Assert.Equal(new[] { "32[28=10;29=0.4]", "32[28=20;29=5]" }, (await channel.DownloadPvModules()).Select(Values));
    }

    [Fact]
    public async Task TheCustomListDownloadsFromTheInstrumentsFile()
    {
        using var standIn = new StandIn(IppInstrument);
        using var channel = await OpenAsync(standIn);
        // With no file yet the list is empty rather than an exception.
        Assert.Empty((await channel.DownloadCustomList()).Parameters);
        await Channel.CustomList.WriteAsync(List(7, "a", "b"), DataFile(standIn, ListFile));

        var parameter = Assert.Single((await channel.DownloadCustomList()).Parameters);

        Assert.Equal("7:a,b", $"{parameter.Id}:{string.Join(",", parameter.Values)}");
    }

    [Fact]
    public async Task AnUploadedCustomListBecomesTheInstrumentsFile()
    {
        using var standIn = new StandIn(IppInstrument);
        using var channel = await OpenAsync(standIn);

        // The uploaded file is read back from the store directly, without the channel.
        Assert.True(await channel.UploadCustomList(List(5, "x")));

        var parameter = Assert.Single((await Channel.CustomList.ReadAsync(standIn.StorePath(ListFile))).Parameters);
        Assert.Equal("5:x", $"{parameter.Id}:{string.Join(",", parameter.Values)}");
    }

    [Fact]
    public async Task LogsDownloadAsOneZipOfTheConfigFolderAndNoLogsGiveNoZip()
    {
        using var standIn = new StandIn(IppInstrument);
        using var channel = await OpenAsync(standIn);
        // The target already holds an unrelated file, to check that the download only adds its
        // zip.
        var target = Directory.CreateTempSubdirectory("ion-logs-").FullName;
        var ownFile = Path.Combine(target, "notes.txt");
        File.WriteAllText(ownFile, "mine");
        try
        {
            // No log files in the config folder: an empty string and no zip.
            Assert.Equal(string.Empty, await channel.DownloadLogs(target));
            // 1000 lines, which must come back whole from the archive.
            var log = string.Concat(Enumerable.Range(0, 1000).Select(i => $"line {i}\n"));
            File.WriteAllText(DataFile(standIn, @".\__MOS__\config\mu_log.txt"), log);
            // An empty log file is still expected in the archive.
            File.WriteAllText(DataFile(standIn, @".\__MOS__\config\ivLog.txt"), string.Empty);

            var zip = await channel.DownloadLogs(target);

            // The target holds only its own file and the new zip.
            Assert.Equal(new[] { ownFile, zip }.Order(), Directory.GetFiles(target).Order());
            using var archive = ZipFile.OpenRead(zip);
            Assert.Equal(new[] { "ivLog.txt", "mu_log.txt" }, archive.Entries.Select(e => e.FullName).Order());
            using var reader = new StreamReader(archive.GetEntry("mu_log.txt").Open());
            Assert.Equal(log, reader.ReadToEnd());
        }
        finally
        {
            // Deleted recursively, zip included, even when an assertion fails.
            Directory.Delete(target, true);
        }
    }

    [Fact]
    public async Task AnInstrumentTooOldForAJobGetsTheCodesOwnAnswer()
    {
        // The extra argument gives property 13 the value 1.4 in place of 7.18.1700; the test
        // expects the channel to treat that instrument as too old.
        using var standIn = new StandIn(IppInstrument, "13=1.4");
        // The group folder exists, so the false from SelectAutoSequenceGroup is the channel's own
        // answer and not a missing group.
        Directory.CreateDirectory(standIn.StorePath(@".\__MOS__\autotest\G1"));
        using var channel = await OpenAsync(standIn);

        Assert.Equal(0, await channel.GetMaxPvModulesAllowed());
        Assert.False(await channel.SelectAutoSequenceGroup("G1"));
        // Each job must throw InstrumentChannelCommunicationException wrapping
        // OperationNotSupported.
        foreach (var job in new Func<Task>[]
                 {
                     channel.DownloadPvModules, async () => await channel.UploadPvModules(await ModulesAsync(29)),
                     channel.DownloadCustomList, () => channel.UploadCustomList(List(5, "x")),
                 })
            Assert.IsType<OperationNotSupported>((await Assert.ThrowsAsync<InstrumentChannelCommunicationException>(job)).InnerException);
        // No job created the data folder, so nothing was written to the store.
        Assert.False(Directory.Exists(standIn.StorePath(@".\__MOS__\data")));
    }

    /// <summary>
    /// Returns the local path after creating its folder, since the store starts with only the
    /// configuration file.
    /// </summary>
    private static string DataFile(StandIn standIn, string instrumentPath)
    {
        var path = standIn.StorePath(instrumentPath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        return path;
    }

    /// <summary>
    /// Task.WhenAll runs the creations together and keeps the results in the order of the ids.
    /// </summary>
    private static async Task<PvModule[]> ModulesAsync(params int[] ids) =>
        await Task.WhenAll(ids.Select(id => PvModule.CreateAsync(id, new Region(1, 11))));

    /// <summary>
    /// A list with one parameter holding the values in the given order.
    /// </summary>
    private static CustomList List(int id, params string[] values)
    {
        var parameter = new CustomListParameter(id);
        foreach (var value in values)
            parameter.Values.Add(value);
        var list = new CustomList();
        list.Parameters.Add(parameter);
        return list;
    }
}
