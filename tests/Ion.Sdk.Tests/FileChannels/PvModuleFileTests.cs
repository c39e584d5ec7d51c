/*
 * Tests of the PV module file channel: modules are written to a file or stream and read back, with
 * values compared through a compact text form. One test writes a raw module and checks that its
 * guid comes from value 470, that its values keep their order, and that a third value is appended.
 * Each test instance works in its own temporary directory.
 */
using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Idi;
using Xunit;

namespace Ion.Sdk.Tests.FileChannels
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets a fresh directory, which
    /// Dispose removes again.
    /// </summary>
    public class PvModuleFileTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("ion-pv-").FullName;

        /// <summary>
        /// Recursive deletion also removes the files that the tests wrote.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        // A PV module (parameter 32) in the modules' region, its values 28 (rating) and 29 (current) set.
        internal static async Task<PvModule> PvModuleAsync(string rating, string current)
        {
            var module = await PvModule.CreateAsync(32, new Region(10000, 1));
            module.ContainedParameters.Single(p => p.BaseId == 28).SetValue(rating);
            module.ContainedParameters.Single(p => p.BaseId == 29).SetValue(current);
            return module;
        }

        /// <summary>
        /// Renders a module as "BaseId[id=text;...]", for example "32[28=16;29=0.4]". A value that
        /// is null gives nothing after '='.
        /// </summary>
        internal static string Values(PvModule module) =>
            $"{module.BaseId}[{string.Join(";", module.ContainedParameters.Select(p => $"{p.BaseId}={p.Value?.GetText()}"))}]";

        [Fact]
        public async Task PvModulesWrittenToAFileReadBackTheSame()
        {
            string path = Path.Combine(dir, "pv_modules.bin");
            await Channel.PvModule.WriteAsync(new[] { await PvModuleAsync("16", "0.4"), await PvModuleAsync("20", "5"), await PvModuleAsync("32", "1.5") }, path);

            var read = await Channel.PvModule.ReadAsync(path);

            Assert.Equal(new[] { "32[28=16;29=0.4]", "32[28=20;29=5]", "32[28=32;29=1.5]" }, read.Select(Values));
        }

        [Fact]
        public async Task ModuleFileKeepsTheValuesTakesTheGuidFromValue470AndStampsALastUpdate()
        {
            var module = new IciPvModule(28, new IciRegion());
            module.Values.Add(new IciBaseParameterWithGenericValue.GenericValue { Id = 470, Value = "guid-1" });
            module.Values.Add(new IciBaseParameterWithGenericValue.GenericValue { Id = 5, Value = "ä 1.5" });
            using var stream = new MemoryStream();
            await Channel.PvModule.WriteAsync(new[] { module }, stream);

            // Reading from the byte array of the stream shows that the stream content alone holds
            // the whole file.
            var read = Assert.Single(Channel.PvModule.Read(stream.ToArray()));

            Assert.Equal((28, "guid-1"), (read.ParameterId, read.Guid));
            Assert.Equal(new[] { (470, "guid-1"), (5, "ä 1.5") }, read.Values.Take(2).Select(v => (v.Id, v.Value)));
            // After the two values that were written, the read module carries a third value, id
            // 522, which was added on writing.
            Assert.Equal(522, read.Values[2].Id);
        }

        [Fact]
        public async Task PvModuleReadFailsOnAMissingFile()
        {
            // A missing path surfaces as FileNotFoundException and is not answered with an empty
            // list.
            await Assert.ThrowsAsync<FileNotFoundException>(() => Channel.PvModule.ReadAsync(Path.Combine(dir, "none.bin")));
        }
    }
}
