using System.Collections.Generic;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Ici.Data.Measurements
{
    /// <summary>
    /// The graph, its streams, axes and points each copy deeply, so a copied graph shares no list
    /// with the source.
    /// </summary>
    internal class IciMeasurementGraph : IciDataObject<IciMeasurementGraph>
    {
        /// <summary>
        /// Id of graph. Id is dependent on type of graph.
        /// </summary>
        [Map(Source = "BaseId")]
        public int GraphId { get; set; }

        private readonly List<IciMeasurementGraphStream> streams;
        /// <summary>
        /// Only a getter is exposed, so the list is created once in the constructor and is never
        /// null.
        /// </summary>
        public List<IciMeasurementGraphStream> Streams { get { return streams; } }

        public override IciMeasurementGraph Copy()
        {
            return new IciMeasurementGraph(this);
        }

        public IciMeasurementGraph()
        {
            streams = new List<IciMeasurementGraphStream>();
        }

        /// <summary>
        /// Chaining to this() creates the empty list before the streams are copied into it.
        /// </summary>
        internal IciMeasurementGraph(IciMeasurementGraph other) : this()
        {
            GraphId = other.GraphId;
            // Each stream is copied, not shared, so edits to the copy leave the source unchanged.
            other.streams.ForEach(v => streams.Add(v.Copy()));
        }
    }

    /// <summary>
    /// A stream holds its axes and its points in separate lists, both copied deeply.
    /// </summary>
    internal class IciMeasurementGraphStream : IciDataObject<IciMeasurementGraphStream>
    {
        /// <summary>
        /// Id of stream. Is dependent on type of graph.
        /// </summary>
        [Map(Source = "BaseId")]
        public int StreamId { get; set; }

        private readonly List<IciMeasurementGraphStreamAxis> axes;
        public List<IciMeasurementGraphStreamAxis> Axes { get { return axes; } }

        private readonly List<IciMeasurementGraphStreamPoint> points;
        public List<IciMeasurementGraphStreamPoint> Points { get { return points; } }

        public override IciMeasurementGraphStream Copy()
        {
            return new IciMeasurementGraphStream(this);
        }

        public IciMeasurementGraphStream()
        {
            axes = new List<IciMeasurementGraphStreamAxis>();
            points = new List<IciMeasurementGraphStreamPoint>();
        }

        /// <summary>
        /// Chains to this() so both lists exist before the loops below add copies to them.
        /// </summary>
        internal IciMeasurementGraphStream(IciMeasurementGraphStream other) : this()
        {
            StreamId = other.StreamId;
            // Axes and points are copied one by one, so the source's order is kept.
            other.axes.ForEach(v => axes.Add(v.Copy()));
            other.points.ForEach(v => points.Add(v.Copy()));
        }
    }

    internal class IciMeasurementGraphStreamAxis : IciDataObject<IciMeasurementGraphStreamAxis>
    {
        /// <summary>
        /// Id of axis. Id is dependent on type of graph/stream.
        /// </summary>
        [Map(Source = "BaseId")]
        public int AxisId { get; set; }

        /// <summary>
        /// Minimum value on the axis (i.e the leftmost value in a graph)
        /// </summary>
        public string Min { get; set; }

        /// <summary>
        /// Maximum value on the axis (i.e the rightmost value in a graph)
        /// </summary>
        public string Max { get; set; }

        public override IciMeasurementGraphStreamAxis Copy()
        {
            return new IciMeasurementGraphStreamAxis(this);
        }

        public IciMeasurementGraphStreamAxis()
        {
        }

        internal IciMeasurementGraphStreamAxis(IciMeasurementGraphStreamAxis other)
        {
            AxisId = other.AxisId;
            Min = other.Min;
            Max = other.Max;
        }

    }

    /// <summary>
    /// A point has a name and one string component per axis.
    /// </summary>
    internal class IciMeasurementGraphStreamPoint : IciDataObject<IciMeasurementGraphStreamPoint>
    {
        /// <summary>
        /// Name of this point
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Values on each axis/dimension
        /// </summary>
        public List<string> Components { get; }

        public override IciMeasurementGraphStreamPoint Copy()
        {
            return new IciMeasurementGraphStreamPoint(this);
        }

        public IciMeasurementGraphStreamPoint()
        {
            Components = new List<string>();
        }

        /// <summary>
        /// Chains to this() so the component list exists before the values are copied into it.
        /// </summary>
        internal IciMeasurementGraphStreamPoint(IciMeasurementGraphStreamPoint other) : this()
        {
            Name = other.Name;
            // Strings are immutable, so adding the same references still gives an independent
            // list.
            other.Components.ForEach(v => Components.Add(v));
        }
    }
}
