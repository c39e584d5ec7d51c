/*
 * Models one measurement graph stream as a set of axes plus a list of x/y points, built from
 * stream metadata and filled from an Ici stream object. The factories resolve the stream's info
 * (by name, id or directly) and call the constructor, then Initialize or InitializeAsync, which
 * create one axis per axis info. The Ici From methods do not copy data right away: they swap in a
 * new Lazy whose sync and async actions later merge source axes into the existing ones by axis id
 * and rebuild the points. Axes and Points read through that Lazy, and ToObject reads through them
 * to convert the stream back to its Ici form.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Framework;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A collection of x/y points for a specific graph area.
    /// </summary>
    public class MeasurementGraphStream : Container<MeasurementGraphStreamInfo>, IObjectInitializer<IciMeasurementGraphStream>
    {
        /// <summary>
        /// Holds the deferred sync and async fill actions; it is replaced each time the Ici From
        /// method runs.
        /// </summary>
        private Lazy lazy;
        private List<MeasurementGraphStreamAxis> axes;
        private List<MeasurementGraphStreamPoint> points;

        /// <summary>
        /// Appends one axis per entry of Info.AxisInfoList to the list the constructor created, so
        /// running it twice would add every axis twice; each factory calls it exactly once.
        /// </summary>
        private void Initialize()
        {
            foreach (var axisInfo in Info.AxisInfoList)
                axes.Add(new MeasurementGraphStreamAxis(axisInfo, Region));
            
            points = new List<MeasurementGraphStreamPoint>();
        }

        /// <summary>
        /// Async twin of Initialize; the axis infos come from awaiting Info.GetAxisInfoListAsync
        /// instead of the AxisInfoList property.
        /// </summary>
        private async Task InitializeAsync()
        {
            foreach (var axisInfo in await Info.GetAxisInfoListAsync())
                axes.Add(new MeasurementGraphStreamAxis(axisInfo, Region));

            points = new List<MeasurementGraphStreamPoint>();
        }

        #region Properties
        /// <summary>
        /// The <c>true</c> indicates that this instance can be modified.
        /// </summary>
        internal override bool IsModifiable => false;

        /// <summary>
        /// Gets the axes of this instance.
        /// </summary>
        public IEnumerable<MeasurementGraphStreamAxis> Axes => lazy.Get(axes);

        /// <summary>
        /// Gets the points of this instance.
        /// </summary>
        public IEnumerable<MeasurementGraphStreamPoint> Points => lazy.Get(points);
        #endregion

        #region Ctor
        private MeasurementGraphStream(MeasurementGraphStreamInfo info, Region region) : base(info, region)
        {
            // Starts with no-op actions so Axes and Points can be read before any Ici source has
            // been applied.
            lazy = new Lazy(() => { }, () => Task.CompletedTask);
            axes = new List<MeasurementGraphStreamAxis>();
            points = new List<MeasurementGraphStreamPoint>();
        }
        #endregion

        /// <summary>
        /// Stores the caller's list reference itself, so later changes the caller makes to that
        /// list, and later AddPoint calls, affect the same list.
        /// </summary>
        internal void SetPoints(List<MeasurementGraphStreamPoint> points)
        {
            this.points = points;
        }

        internal void AddPoint(MeasurementGraphStreamPoint point)
        {
            points.Add(point);
        }

        #region Object initialization

        /// <summary>
        /// Copies the mapped properties first, then converts each axis and point; reading them
        /// through Axes and Points lets any pending Lazy fill take effect first.
        /// </summary>
        IciMeasurementGraphStream IObjectInitializer<IciMeasurementGraphStream>.ToObject()
        {
            var target = new IciMeasurementGraphStream();
            Map<IdiContext>.From(this).To(target);
            target.Axes.AddRange(Axes.Select(a => a.ToObject()));
            target.Points.AddRange(Points.Select(a => a.ToObject()));
            return target;
        }

        /// <summary>
        /// Produces the same result as ToObject; none of its steps awaits anything.
        /// </summary>
        async Task<IciMeasurementGraphStream> IObjectInitializer<IciMeasurementGraphStream>.ToObjectAsync()
        {
            var target = new IciMeasurementGraphStream();
            Map<IdiContext>.From(this).To(target);
            target.Axes.AddRange(Axes.Select(a => a.ToObject()));
            target.Points.AddRange(Points.Select(a => a.ToObject()));
            return target;
        }

        /// <summary>
        /// Returns this at once and leaves the merge inside the new Lazy. For source axis ids 1, 2
        /// and 9 on a stream whose axis infos are 1 and 2, axes 1 and 2 are updated and 9 is
        /// skipped.
        /// </summary>
        object IObjectInitializer<IciMeasurementGraphStream>.From(IciMeasurementGraphStream source, params object[] parameters)
        {
            lazy = new Lazy(() =>
            {
                // Axes are matched by their info id, so a source axis updates the existing axis
                // with the same id rather than adding a new one.
                var axesIndex = axes.CreateIndex(a => a.Info.Id);

                foreach (var iciAxis in source.Axes)
                {
                    if (!axesIndex.ContainsKey(iciAxis.AxisId))
                    {
                        // A source axis whose id is unknown to this stream's metadata is skipped
                        // rather than raising an error.
                        var axisInfo = Info.AxisInfoList.FirstOrDefault(a => a.Id == iciAxis.AxisId);

                        if (axisInfo == null)
                            continue;

                        axesIndex[iciAxis.AxisId] = new MeasurementGraphStreamAxis(axisInfo, Region);
                    }

                    axesIndex[iciAxis.AxisId].From(iciAxis);
                }

                // Points are not merged: the old ones are discarded and the source points are
                // copied in source order.
                points.Clear();
                points.AddRange(source.Points.Select(a => new MeasurementGraphStreamPoint().From(a)));
            }, async () =>
            {
                var axesIndex = axes.CreateIndex(a => a.Info.Id);

                foreach (var iciAxis in source.Axes)
                {
                    if (!axesIndex.ContainsKey(iciAxis.AxisId))
                    {
                        var axisInfo = (await Info.GetAxisInfoListAsync()).FirstOrDefault(a => a.Id == iciAxis.AxisId);

                        if (axisInfo == null)
                            continue;

                        axesIndex[iciAxis.AxisId] = new MeasurementGraphStreamAxis(axisInfo, Region);
                    }

                    await axesIndex[iciAxis.AxisId].FromAsync(iciAxis);
                }

                points.Clear();
                // Task.WhenAll returns its results in input order, so the points keep the source
                // order even though they are converted concurrently.
                points.AddRange(await Task.WhenAll(source.Points.Select(async a => await new MeasurementGraphStreamPoint().FromAsync(a))));
            });
            return this;
        }

        /// <summary>
        /// Delegates to the sync From, which sets up both the sync and the async fill actions.
        /// </summary>
        async Task<object> IObjectInitializer<IciMeasurementGraphStream>.FromAsync(IciMeasurementGraphStream source, params object[] parameters)
        {
            return ((IObjectInitializer<IciMeasurementGraphStream>)this).From(source, parameters);
        }
        #endregion

        #region Factory
        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        internal static MeasurementGraphStream Create(string name, Region region)
        {
            var info = DataDisplayInfos.MeasurementGraphStreamInfoList.Get(name);

            // For a null info, the thrown message names the requested stream and the parameter
            // name is given as info.
            if (info == default)
                throw new ArgumentException($"The requested stream '{name}' was not supported!", nameof(info));

            var stream = new MeasurementGraphStream(info, region);
            stream.Initialize();
            return stream;
        }

        internal static async Task<MeasurementGraphStream> CreateAsync(string name, Region region)
        {
            var info = await DataDisplayInfosAsync.GetMeasurementGraphStreamInfoByName(name);

            if (info == default)
                throw new ArgumentException($"The requested stream '{name}' was not supported!", nameof(info));

            var stream = new MeasurementGraphStream(info, region);
            await stream.InitializeAsync();
            return stream;
        }

        internal static MeasurementGraphStream Create(int streamId, Region region)
        {
            // First throws InvalidOperationException when no info has this id, unlike the name
            // overload, which throws ArgumentException.
            var stream = new MeasurementGraphStream(DataDisplayInfos.MeasurementGraphStreamInfoList.First(c => c.Id == streamId), region);
            stream.Initialize();
            return stream;
        }

        internal static async Task<MeasurementGraphStream> CreateAsync(int streamId, Region region)
        {
            // This overload has no null check on the looked-up info before building the stream.
            var info = await DataDisplayInfosAsync.GetMeasurementGraphStreamInfoById(streamId);
            var stream = new MeasurementGraphStream(info, region);
            await stream.InitializeAsync();
            return stream;
        }

        internal static MeasurementGraphStream Create(MeasurementGraphStreamInfo info, Region region)
        {
            var stream = new MeasurementGraphStream(info, region);
            stream.Initialize();
            return stream;
        }

        internal static async Task<MeasurementGraphStream> CreateAsync(MeasurementGraphStreamInfo info, Region region)
        {
            var stream = new MeasurementGraphStream(info, region);
            await stream.InitializeAsync();
            return stream;
        }

        /// <summary>
        /// Builds the stream from the Ici stream's StreamId so that its axes match the metadata,
        /// then applies the source data.
        /// </summary>
        internal static MeasurementGraphStream From(IciMeasurementGraphStream iciStream, Region region)
        {
            var stream = Create(iciStream.StreamId, region);
            stream.From(iciStream);
            return stream;
        }

        internal static async Task<MeasurementGraphStream> FromAsync(IciMeasurementGraphStream iciStream, Region region)
        {
            var stream = await CreateAsync(iciStream.StreamId, region);
            await stream.FromAsync(iciStream);
            return stream;
        }
        #endregion
    }
}
