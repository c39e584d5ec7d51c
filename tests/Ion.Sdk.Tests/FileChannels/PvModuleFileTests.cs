using Ion.Sdk.Ici;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Idi;
using Xunit;

namespace Ion.Sdk.Tests.FileChannels
{
    public class PvModuleFileTests : IDisposable
    {
        private readonly string dir = Directory.CreateTempSubdirectory("ion-pv-").FullName;

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public async Task PvModulesWrittenToAFileReadBackTheSame()
        {
            string path = Path.Combine(dir, "pv_modules.bin");
            var germany = new Region(1, 11);
            await Channel.PvModule.WriteAsync(new[] { await PvModule.CreateAsync(29, germany), await PvModule.CreateAsync(28, germany) }, path);

            var read = await Channel.PvModule.ReadAsync(path);

            Assert.Equal(new[] { 29, 28 }, read.Select(m => m.BaseId));
        }

        [Fact]
        public async Task ModuleFileKeepsTheValuesTakesTheGuidFromValue470AndStampsALastUpdate()
        {
            var module = new IciPvModule(28, new IciRegion());
            module.Values.Add(new IciBaseParameterWithGenericValue.GenericValue { Id = 470, Value = "guid-1" });
            module.Values.Add(new IciBaseParameterWithGenericValue.GenericValue { Id = 5, Value = "ä 1.5" });
            using var stream = new MemoryStream();
            await Channel.PvModule.WriteAsync(new[] { module }, stream);

            var read = Assert.Single(Channel.PvModule.Read(stream.ToArray()));

            Assert.Equal((28, "guid-1"), (read.ParameterId, read.Guid));
            Assert.Equal(new[] { (470, "guid-1"), (5, "ä 1.5") }, read.Values.Take(2).Select(v => (v.Id, v.Value)));
            Assert.Equal(522, read.Values[2].Id);
        }

        [Fact]
        public async Task PvModuleReadFailsOnAMissingFile()
        {
            await Assert.ThrowsAsync<FileNotFoundException>(() => Channel.PvModule.ReadAsync(Path.Combine(dir, "none.bin")));
        }
    }
}
