/*
 * Wraps one Measurement as a test and passes through its guid, base guid, status and first
 * instrument's guid, giving null or the default status when no measurement is set. Converting to
 * and from IciSingleTest is delegated to the measurement's own conversion. The static From and
 * FromAsync build the empty test through the source's Create methods, taking the region from the
 * context.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A test of one measurement.
    /// </summary>
    public class SingleTest : ITest, IObjectInitializer<IciSingleTest>
    {
        internal SingleTest(Region region)
        {
            Region = region;
        }

        public SingleTest(Measurement measurement) : this(measurement.Region)
        {
            Measurement = measurement;
        }

        public Measurement Measurement { get; internal set; }

        public string Guid => Measurement?.Guid;

        public string BaseGuid => Measurement?.BaseGuid;

        public string InstrumentGuid => Measurement?.Instruments.FirstOrDefault()?.Guid;

        public GeneralStatus Status => Measurement?.Status ?? default;

        public Region Region { get; }

        /// <summary>
        /// Copies the measurement through its own Clone and keeps the region.
        /// </summary>
        public ITest Clone() => new SingleTest(Region) { Measurement = Measurement?.Clone() };

        public async Task<ITest> CloneAsync() =>
            new SingleTest(Region) { Measurement = Measurement == null ? null : await Measurement.CloneAsync() };

        internal static SingleTest From(IciSingleTest source, params object[] context) =>
            source.Create(() => new SingleTest(context.OfType<Region?>().FirstOrDefault() ?? Region.Undefined), context);

        internal static Task<SingleTest> FromAsync(IciSingleTest source, params object[] context) =>
            source.CreateAsync(() => new SingleTest(context.OfType<Region?>().FirstOrDefault() ?? Region.Undefined), context);

        IciSingleTest IObjectInitializer<IciSingleTest>.ToObject() =>
            new IciSingleTest(Measurement.ToObject<IciMeasurement>());

        async Task<IciSingleTest> IObjectInitializer<IciSingleTest>.ToObjectAsync() =>
            new IciSingleTest(await Measurement.ToObjectAsync<IciMeasurement>());

        object IObjectInitializer<IciSingleTest>.From(IciSingleTest source, params object[] context)
        {
            Measurement = Measurement.From(source.Measurement, context);
            return this;
        }

        async Task<object> IObjectInitializer<IciSingleTest>.FromAsync(IciSingleTest source, params object[] context)
        {
            Measurement = await Measurement.FromAsync(source.Measurement, context);
            return this;
        }
    }
}
