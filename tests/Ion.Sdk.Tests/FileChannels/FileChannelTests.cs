/*
 * Exercises the SDK's file channels on disk: custom lists through the binary and JSON formats,
 * schema checking of a zipped workspace, splitting of a structure resource path, bounded stream
 * copying and the exception each channel raises for a missing file. xUnit builds a new class
 * instance for each test, so every test works in its own temporary directory, which Dispose
 * removes recursively. The List helper builds the one-parameter custom lists that the round-trip
 * tests write and read back.
 */
using System.IO.Compression;
using System.Text;
using Ion.Sdk.Ici;
using Xunit;

namespace Ion.Sdk.Tests.FileChannels
{
    public class FileChannelTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("ion-files-").FullName;

        /// <summary>
        /// Recursive delete, since the tests leave binary, JSON and zip files inside the directory.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public async Task CustomListWrittenToAFileReadsBackTheSameAndLeavesNoStaleBytes()
        {
            // path is written twice, a long list and then a short one, while fresh gets only the
            // short list, so fresh holds the bytes a clean write produces.
            string path = Path.Combine(dir, "list.bin"), fresh = Path.Combine(dir, "fresh.bin");
            await Channel.CustomList.WriteAsync(List(7, "a long value", "another long value"), path);
            await Channel.CustomList.WriteAsync(List(3, "x"), path);
            await Channel.CustomList.WriteAsync(List(3, "x"), fresh);

            var read = await Channel.CustomList.ReadAsync(path);

            // Equal bytes show the second write truncated the file instead of overwriting its
            // start and leaving the tail of the longer first list behind.
            Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(path));
            // Assert.Single also fails if leftover bytes were read back as an extra parameter.
            Assert.Equal(3, Assert.Single(read.Parameters).Id);
            Assert.Equal(new[] { "x" }, read.Parameters[0].Values);
        }

        [Fact]
        public async Task CustomListWrittenAsJsonReadsBackTheSame()
        {
            string path = Path.Combine(dir, "list.json");
            await Channel.CustomList.WriteJsonAsync(List(5, "a", "b"), path);

            var read = await Channel.CustomList.ReadJsonAsync(path);

            Assert.Equal(5, Assert.Single(read.Parameters).Id);
            Assert.Equal(new[] { "a", "b" }, read.Parameters[0].Values);
        }

        [Fact]
        public async Task PadfxReadRejectsAWorkspaceThatFailsTheSchema()
        {
            string path = Path.Combine(dir, "ws.ppp");
            // The archive and its main.padfx entry are well-formed, but the entry holds only an
            // empty workspace element, so only schema validation can reject it; the inner using
            // closes the entry stream before the outer one writes the archive to disk.
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var entry = zip.CreateEntry("main.padfx").Open())
            {
                entry.Write(Encoding.UTF8.GetBytes("<workspace />"));
            }

            var error = await Assert.ThrowsAnyAsync<Exception>(() => Channel.Padfx.ReadAsync(path));

            // Unwraps inner exceptions until an InvalidDataException is found or the chain ends;
            // if none turns up, the last exception reached fails the IsType check.
            while (error.InnerException != null && error is not InvalidDataException)
            {
                error = error.InnerException;
            }
            Assert.IsType<InvalidDataException>(error);
        }

        // A workspace names a structure object's resource by its path in the file, with either separator.
        [Theory]
        [InlineData("photos/a.otx")]
        [InlineData("photos\\a.otx")]
        public void PadfxStructureObjectResourcesKeepTheirFolder(string path)
        {
            // Both separators must give the same split: the file name a.otx and the folder photos.
            var resource = Ion.Sdk.Ici.Communication.Padfx.PadfxTranslator.ExtractStructureResource(new System.Xml.Linq.XElement("Resource", path));

            Assert.Equal(("a.otx", "photos"), (resource.Name, resource.RelativePath));
        }

        [Fact]
        public void CopiesOnlyTheAskedLengthOfALongerStream()
        {
            // The source holds 3000 bytes but only 1500 are asked for, and both progress arguments
            // are null.
            var source = new MemoryStream(new byte[3000]);
            var target = new MemoryStream();

            Assert.True(ProgressStreamCopier.CopyStreamWithProgress(source, 1500, target, null, null));
            // Checking source.Position as well shows the copier read no further than the asked
            // length, not only that it wrote that many bytes.
            Assert.Equal((1500L, 1500L), (target.Length, source.Position));
        }

        [Fact]
        public async Task FileChannelsFailOnAMissingFile()
        {
            // Each channel reports a missing file its own way: Padfx and Indf must throw exactly
            // InvalidOperationException and FileNotFoundException, while Atmpx and the JSON list
            // may throw FileNotFoundException or a subclass.
            await Assert.ThrowsAsync<InvalidOperationException>(() => Channel.Padfx.ReadAsync(Path.Combine(dir, "none.ppp")));
            await Assert.ThrowsAnyAsync<FileNotFoundException>(() => Channel.Atmpx.ReadAsync(Path.Combine(dir, "none.atmpx")));
            await Assert.ThrowsAnyAsync<FileNotFoundException>(() => Channel.CustomList.ReadJsonAsync(Path.Combine(dir, "none.json")));
            await Assert.ThrowsAsync<FileNotFoundException>(() => Channel.Indf.ReadAsync(Path.Combine(dir, "none.indf")));
        }

        /// <summary>
        /// Builds a list with one parameter of the given id, whose values keep the given order;
        /// with no values the parameter is empty.
        /// </summary>
        private static Ion.Sdk.Idi.CustomList List(int id, params string[] values)
        {
            var parameter = new Ion.Sdk.Idi.CustomListParameter(id);
            foreach (var value in values)
            {
                parameter.Values.Add(value);
            }
            var list = new Ion.Sdk.Idi.CustomList();
            list.Parameters.Add(parameter);
            return list;
        }
    }
}
