/*
 * Wraps a measurement graph description and the streams built from it, and converts the graph to
 * and from an Ici measurement graph object. The static Create and CreateAsync overloads look up or
 * take a MeasurementGraphInfo, call the private constructor, then fill the stream list from the
 * info's stream descriptions; the constructor alone leaves that list null, so graphs are made only
 * through these factories. Streams is read through a Framework.Lazy that From replaces with
 * deferred merge work, and ToObject and Clone read streams by that same path. The nested TableData
 * turns the streams' points into rows, with one column per distinct axis title.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework;
using Mapper = Ion.Sdk.Framework.Mapper;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public class MeasurementGraph : Container<MeasurementGraphInfo>
        , IObjectInitializer<Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph>
        , ICloneable
    {
        /// <summary>
        /// Starts with two no-op delegates, so Streams hands back the list built by Initialize or
        /// InitializeAsync until From installs a Lazy that carries merge work.
        /// </summary>
        private Framework.Lazy lazy = new Framework.Lazy(() => { }, () => Task.CompletedTask);

        /// <summary>
        /// Null until Initialize or InitializeAsync runs; the merge delegates set up in From read
        /// this field when they run, not when From is called.
        /// </summary>
        private List<MeasurementGraphStream> streams;
        private string name;

        //===============================================================
        #region Properties
        //===============================================================

        //---------------------------------------------------------------

        internal override bool IsModifiable => false;

        //---------------------------------------------------------------

        public IEnumerable<MeasurementGraphStream> Streams =>
            lazy.Get(streams);

        //---------------------------------------------------------------

        public string Name
        {
            get
            {
                // The result is cached on first read, including the empty string used when Info or
                // its name is null, so later changes to Info do not change Name once it has been
                // read.
                name ??= Info?.Name ?? string.Empty;
                return name;
            }
            // Null is rejected with ArgumentNullException; an empty string is accepted and,
            // because it is non-null, it also stops the fallback to Info.Name.
            internal set => name = value ?? throw new ArgumentNullException("value");
        }

        //---------------------------------------------------------------

        #endregion
        //===============================================================

        //===============================================================
        #region Constructor
        //===============================================================

        //---------------------------------------------------------------

		private MeasurementGraph(MeasurementGraphInfo info, Region region)
			: base(info, region) { }

		//---------------------------------------------------------------

		private void Initialize()
		{
			// Creating a new list rather than clearing means a second call discards any streams
			// added earlier.
			streams = new List<MeasurementGraphStream>();

            // With a null Info the graph keeps an empty but non-null stream list, so Streams and
            // ToObject still work.
            if (Info is object)
            {
                foreach (var info in Info.StreamInfoList)
                {
					streams.Add(MeasurementGraphStream.Create(info, Region));
                }
            }
        }
        //---------------------------------------------------------------

        private async Task InitializeAsync()
        {
            streams = new List<MeasurementGraphStream>();

            if (Info is object)
            {
                var streamInfos = await Info.GetStreamInfoListAsync();

                foreach (var info in streamInfos)
                    streams.Add(await MeasurementGraphStream.CreateAsync(info, Region));
            }
        }

        //---------------------------------------------------------------
        #endregion
        //===============================================================

        //===============================================================
        #region Methods
        //===============================================================

        //---------------------------------------------------------------

        public object Clone()
        {
            // The clone starts from the same Info and Region, so it already holds its own streams
            // for the same stream ids; the snapshot passed to From then updates those streams by
            // id.
            var clone = Create(Info, Region);
            clone.From(this.ToObject());
            return clone;
        }

        //---------------------------------------------------------------

        public async Task<MeasurementGraph> CloneAsync()
        {
            // Same sequence as Clone, but both building the clone and taking the snapshot are
            // awaited before From is applied.
            var clone = await CreateAsync(Info, Region);
            await clone.FromAsync(await this.ToObjectAsync());
            return clone;
        }

        //---------------------------------------------------------------

        Ici.Data.Measurements.IciMeasurementGraph IObjectInitializer<Ici.Data.Measurements.IciMeasurementGraph>.ToObject()
        {
            var graph = new Ici.Data.Measurements.IciMeasurementGraph();

            // The mapper copies this graph's own members into the new object; streams are added
            // separately below.
            Mapper.Map<IdiContext>.From(this)
                .To(graph);

            // Streams are converted in list order, and reading Streams goes through the current
            // Lazy first.
            graph.Streams.AddRange(Streams.Select(a => a.ToObject()));

            return graph;
        }

        //---------------------------------------------------------------

        async Task<Ici.Data.Measurements.IciMeasurementGraph> IObjectInitializer<Ici.Data.Measurements.IciMeasurementGraph>.ToObjectAsync()
        {
            var graph = new Ici.Data.Measurements.IciMeasurementGraph();

            Mapper.Map<IdiContext>.From(this)
                .To(graph);

            // Streams are converted one at a time, so the output keeps the same order as the list.
            foreach (var stream in Streams)
                graph.Streams.Add(await stream.ToObjectAsync());

            return graph;
        }

        //---------------------------------------------------------------

        object IObjectInitializer<Ici.Data.Measurements.IciMeasurementGraph>.From(Ici.Data.Measurements.IciMeasurementGraph source, params object[] args)
        {
            // No merge happens here: each call installs a new Lazy that holds a synchronous and an
            // asynchronous version of the same merge and replaces the previous Lazy instance,
            // which is why From can return at once.
            lazy = new Framework.Lazy(() =>
            {
				// Existing streams are matched by their Info.Id against the incoming StreamId. An
				// unmatched id gets a new stream that is appended and indexed, so if the same id
				// appears twice in the source, the second entry is applied to that stream instead
				// of adding another.
				var index = streams.CreateIndex(a => a.Info.Id);

				foreach (var corStreem in source.Streams)
                {
                    if (!index.ContainsKey(corStreem.StreamId))
                    {
                        index[corStreem.StreamId] = MeasurementGraphStream.From(corStreem, Region);
                        streams.Add(index[corStreem.StreamId]);
                    }

                    // Runs for matched and newly created streams alike, so every source stream's
                    // data is applied to its stream.
                    index[corStreem.StreamId].From(corStreem);
                }

            },
            async () =>
            {
				var index = streams.CreateIndex(a => a.Info.Id);

				foreach (var corStreem in source.Streams)
                {
                    if (!index.ContainsKey(corStreem.StreamId))
                    {
                        index[corStreem.StreamId] = await MeasurementGraphStream.FromAsync(corStreem, Region);
                        streams.Add(index[corStreem.StreamId]);
                    }

                    // Only the creation of a missing stream is awaited; applying the source data
                    // uses the synchronous From, as in the first delegate.
                    index[corStreem.StreamId].From(corStreem);
                }
            });

            return this;
		}

        //---------------------------------------------------------------

        Task<object> IObjectInitializer<Ici.Data.Measurements.IciMeasurementGraph>.FromAsync(Ici.Data.Measurements.IciMeasurementGraph source, params object[] args)
        {
            // From only stores delegates and does no I/O, so its result is wrapped in a completed
            // task.
            return Task.FromResult(((IObjectInitializer<Ici.Data.Measurements.IciMeasurementGraph>)this)
                .From(source, args));
        }

        //---------------------------------------------------------------

        private static IInfoRepositoryAsync DataDisplayInfosAsync
            => InfoRepositoryAsync.Default;

        /// <summary>
        /// The synchronous Create overloads still look graphs up through this repository; the
        /// CreateAsync overloads use DataDisplayInfosAsync.
        /// </summary>
        [Obsolete("Use DataDisplayInfosAsync")]
        private static IInfoRepository DataDisplayInfos => InfoRepository.Default;

        internal static MeasurementGraph Create(string name, Region region)
        {
            var graph = new MeasurementGraph(DataDisplayInfos.MeasurementGraphInfoList.Get(name), region);
            graph.Initialize();
            return graph;
        }

		internal static async Task<MeasurementGraph> CreateAsync(string name, Region region)
		{
			var graph = new MeasurementGraph(await DataDisplayInfosAsync
                .GetMeasurementGraphInfoByName(name), region);

			await graph.InitializeAsync();
			return graph;
		}

		internal static MeasurementGraph Create(MeasurementGraphInfo info, Region region)
        {
            var graph = new MeasurementGraph(info, region);
			graph.Initialize();
			return graph;
		}

		internal static async Task<MeasurementGraph> CreateAsync(MeasurementGraphInfo info, Region region)
		{
			var graph = new MeasurementGraph(info, region);
			await graph.InitializeAsync();
			return graph;
		}

		internal static MeasurementGraph Create(int graphId, Region region)
        {
            // LINQ First throws InvalidOperationException when no description has this id, so an
            // unknown id fails here and no graph is built.
            var graph = new MeasurementGraph(DataDisplayInfos.MeasurementGraphInfoList.First(a => a.Id == graphId), region);
            graph.Initialize();
            return graph;
        }

		internal static async Task<MeasurementGraph> CreateAsync(int graphId, Region region)
		{
			var graph = new MeasurementGraph(await DataDisplayInfosAsync
                .GetMeasurementGraphInfoById(graphId), region);

			await graph.InitializeAsync();
			return graph;
		}

		//---------------------------------------------------------------

		public enum DataType
        {
            /// <summary>
            /// The values are explicit and not sequential; a member added after BarGraph without
            /// its own value would be numbered 12.
            /// </summary>
            LineGraph = 33,
            SurfaceGraph = 34,
            PolarGraph = 37,
            Table = 38,
            BarGraph = 11,
        }

        //---------------------------------------------------------------
        public class ColumnData
        {
            /// <summary>
            /// Axis title shown as the column header; within one table it is unique.
            /// </summary>
            public string Text { get; set; }
            /// <summary>
            /// Identifies which of the owning stream's axes, by its position in Axes, supplies this
            /// column's values.
            /// </summary>
            public MeasurementGraphStreamAxis Axis { get; set; }
        }

        //---------------------------------------------------------------

        public class TableData
        {
            /// <summary>
            /// Empty until From or FromAsync replaces it with a new list.
            /// </summary>
            public List<ColumnData> Columns { get; private set; } = new List<ColumnData>();
            /// <summary>
            /// Null until From or FromAsync runs; each inner array has one slot per column.
            /// </summary>
            public List<Value[]> Rows { get; private set; }

            //-----------------------------------------------------------

            public TableData From(MeasurementGraph graph)
            {
                var columns = new List<ColumnData>();

                //-------------------------------------------------------
                var rows = new List<Value[]>();
                //-------------------------------------------------------

                var columnToStreamMap = new Dictionary<ColumnData, MeasurementGraphStream>();

                // Streams with no points add no columns. For each title, only the first axis met
                // with it becomes a column. Example: stream A with axes x and y, then stream B
                // with axes x and z, yields columns x from A, y from A and z from B, and B's x
                // values never reach the table.
                foreach (var stream in graph.Streams.Where(a => a.Points.Any()))
                {
                    foreach (var axis in stream.Axes)
                    {
                        var text = axis.GetTitle();

                        if (!columns.All(a => a.Text != text))
                            continue;

                        var column = new ColumnData
                        {
                            Axis = axis,
                            Text = text
                        };

                        columns.Add(column);
                        columnToStreamMap.Add(column, stream);
                    }
                }

                //-------------------------------------------------------
                var axisLengths = graph
                    .Streams
                    .Where(a => a.Points.Any())
                    .ToList();

                // The table has as many rows as the longest non-empty stream has points, or none
                // when every stream is empty.
                var maxLength = axisLengths.Any() ? axisLengths.Max(a => a.Points.Count()) : 0;
                //-------------------------------------------------------

                for (var i = 0; i < maxLength; i++)
                {
                    // Cells whose stream has fewer points, or whose point has fewer components
                    // than the axis position, stay at the default for Value. In the example above,
                    // if A has 3 points and B has 5, rows 3 and 4 fill only column z.
                    var row = new Value[columns.Count];

                    //---------------------------------------------------
                    foreach (var column in columns)
                    {
                        var stream = columnToStreamMap[column];
                        if (i >= stream.Points.Count())
                            continue;
                        // Point i of the stream is paired with component idx, the axis's position
                        // in that stream's Axes list.
                        var point = stream.Points.ToList()[i];
                        //---------------------------------------------------

                        var idx = columnToStreamMap[column].Axes.ToList().IndexOf(column.Axis);
                        if (idx >= point.Components.Count())
                            continue;
                        row[columns.IndexOf(column)] = point.Components.ToList()[idx];
                    }
                    //---------------------------------------------------

                    rows.Add(row);
                }

                //-------------------------------------------------------

                Columns = columns;
                // Columns and Rows are set only after all rows are built, so a call that throws
                // part way leaves the earlier table unchanged.
                Rows = rows;

                //-------------------------------------------------------

                return this;
            }

            //-----------------------------------------------------------

            public async Task<TableData> FromAsync(MeasurementGraph graph)
            {
                var columns = new List<ColumnData>();

                //-------------------------------------------------------
                var rows = new List<Value[]>();
                //-------------------------------------------------------

                var columnToStreamMap = new Dictionary<ColumnData, MeasurementGraphStream>();

                foreach (var stream in graph.Streams.Where(a => a.Points.Any()))
                {
                    foreach (var axis in stream.Axes)
                    {
						// The only difference from From is that axis titles are awaited one at a
						// time, in the same order, so both methods build the same columns.
						var text = await axis.GetTitleAsync();

						// As in From, a title that is already present is skipped, so the first
						// stream listed keeps that column.
						if (!columns.All(a => a.Text != text))
                            continue;

						var column = new ColumnData
						{
							Axis = axis,
							Text = text
						};

						columns.Add(column);
						columnToStreamMap.Add(column, stream);
					}
                }

				//-------------------------------------------------------
				var axisLengths = graph
                    .Streams
                    .Where(a => a.Points.Any())
                    .ToList();

                // The rest of the method matches From step by step and does not await anything
                // further.
                var maxLength = axisLengths.Any() ? axisLengths.Max(a => a.Points.Count()) : 0;
                //-------------------------------------------------------

                for (var i = 0; i < maxLength; i++)
                {
                    var row = new Value[columns.Count];

                    //---------------------------------------------------
                    foreach (var column in columns)
                    {
						var stream = columnToStreamMap[column];
						if (i >= stream.Points.Count())
							continue;
                        var point = stream.Points.ToList()[i];
                        //---------------------------------------------------

						var idx = columnToStreamMap[column].Axes.ToList().IndexOf(column.Axis);
						if (idx >= point.Components.Count())
							continue;
						// The cell is placed by the column's position in columns, matching the
						// order in which the columns were added.
						row[columns.IndexOf(column)] = point.Components.ToList()[idx];
					}
                    //---------------------------------------------------

                    rows.Add(row);
                }

                //-------------------------------------------------------

                Columns = columns;
                // As in From, the results are published only once every row is complete.
                Rows = rows;

                //-------------------------------------------------------

                return this;
            }

			//-----------------------------------------------------------
		}

		//===============================================================

		//---------------------------------------------------------------

		//---------------------------------------------------------------
		#endregion
	}
}
