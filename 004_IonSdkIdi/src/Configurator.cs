/*
 * Converts between an IciConfigurator data object and this model in both directions. From needs a
 * Region in its context, maps the source's own members through Mapper, and stores a synchronous
 * and an asynchronous delegate in a Lazy that later rebuild the parameter and connection lists
 * from that source. ToObject and ToObjectAsync run those delegates first, then copy back every
 * parameter with a non-null Value and every connection. A parameter whose id has no
 * measurement-parameter definition becomes an UnknownMeasurementParameter; the rest become
 * ReadonlyMeasurementParameter.
 */
using Ion.Sdk.Ici.Data.Configurator;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework;
using Mapper = Ion.Sdk.Framework.Mapper;
using Ion.Sdk.Framework.Mapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public sealed class Configurator : IObjectInitializer<IciConfigurator>
    {
        internal static class ParameterId
        {
            /// <summary>
            /// GetAll returns these three ids in declaration order.
            /// </summary>
            public const int Class_ME = 345;
            public const int Configurator_FE = 377;
            public const int Configurator_SIO = 378;

            public static int[] GetAll() => new[] { Class_ME, Configurator_FE, Configurator_SIO };
        }

        /// <summary>
        /// Set only by From and passed to every parameter created while loading.
        /// </summary>
        internal Region Region { get; private set; }

        /// <summary>
        /// Not readonly because From replaces the no-op instance built by the constructor.
        /// </summary>
        private Lazy lazy;
        private readonly List<MeasurementParameter> parameters;
        private readonly List<Connection> connections;

        /// <summary>
        /// Both public views pass the same backing lists that the load delegates clear and refill
        /// through lazy.Get.
        /// </summary>
        public IEnumerable<MeasurementParameter> Parameters => lazy.Get<List<MeasurementParameter>>(parameters);
        public IEnumerable<Connection> Connections => lazy.Get<List<Connection>>(connections);

        internal List<MeasurementParameter> GetParameters() => lazy.Get<List<MeasurementParameter>>(parameters);
        internal List<Connection> GetConnections() => lazy.Get<List<Connection>>(connections);

        IciConfigurator IObjectInitializer<IciConfigurator>.ToObject()
        {
            var result = Mapper.Map<IdiContext>.From(this).To<IciConfigurator>();
            // Loading must run before the lists are read below, otherwise they hold only what an
            // earlier load left in them.
            lazy.LoadAll();

            // Parameters whose Value is null are skipped, so they do not reach the result.
            result
                .Parameters
                .AddRange(
                    parameters
                        .Where(a => a.Value != null)
                        .Select(a => Mapper.Map<IdiContext>.From(a)
                            .To<IciParameter>()));

            result
                .Connections
                .AddRange(connections.Select(a => a.ToObject()));

            return result;
        }

        async Task<IciConfigurator> IObjectInitializer<IciConfigurator>.ToObjectAsync()
        {
            var result = Mapper.Map<IdiContext>.From(this).To<IciConfigurator>();
            await lazy.LoadAllAsync();

            result
                .Parameters
                .AddRange(
                    parameters
                        .Where(a => a.Value != null)
                        .Select(a => Mapper.Map<IdiContext>.From(a)
                            .To<IciParameter>()));

            // Each connection is awaited in turn, in list order, whereas the asynchronous load
            // converts them concurrently.
            foreach (var item in connections)
            {
                var value = await item.ToObjectAsync();

                result.Connections.Add(value);
            }

            return result;
        }

        object IObjectInitializer<IciConfigurator>.From(IciConfigurator source, params object[] context)
        {
            // Any boxed Region in the context matches; the first one wins, and without one From
            // throws before changing any state.
            Region? region = context.OfType<Region?>().FirstOrDefault();

            if (region == null)
                throw new ArgumentException($@"{nameof(Region)} not provided in context");

            Region = region.Value;

            // Maps onto this existing instance rather than creating a new one.
            Mapper.Map<IdiContext>.From(source).To<Configurator>(this, context);

            // The delegates capture source and context, so loading reads source as it is when the
            // load runs, not as it was when From was called.
            lazy = new Lazy(
                loadAllDelegate: () =>
                {
                    var definitions = DdrExtensions.GetIndex(DataDisplayInfos.MeasurementParameterInfoList);

                    // Clearing first keeps a repeated load from adding duplicate entries.
                    parameters.Clear();

                    foreach (var item in source.Parameters)
                    {
                        var definition = definitions.TryGetValue(item.ParameterId, out var value)
                            ? value
                            : null;

                        // An id missing from the index gives null here, so the parameter is
                        // created as unknown with a null third argument.
                        MeasurementParameter result = definition == null
                            ? (MeasurementParameter)UnknownMeasurementParameter.Create(item.ParameterId, Region, null)
                            : ReadonlyMeasurementParameter.Create(definition, Region);

                        // The mapper fills the already created parameter with the item's data.
                        parameters.Add(Mapper.Map<IdiContext>.From(item).To<MeasurementParameter>(result, context));
                    }

                    connections.Clear();
                    connections.AddRange(
                        source.Connections
                            .Select(a => new Connection()
                                .From(a, context)));
                },
                loadAllAsyncDelegate: async () =>
                {
                    var definitions = DdrExtensions
                        .GetIndex(await DataDisplayInfosAsync.GetAllMeasurementParameterInfos());

                    parameters.Clear();

                    foreach (var item in source.Parameters)
                    {
                        var definition = definitions.TryGetValue(item.ParameterId, out var value)
                            ? value
                            : null;

                        MeasurementParameter parameter = definition == null
                            ? (MeasurementParameter)await UnknownMeasurementParameter.CreateAsync(item.ParameterId, Region, null)
                            : await ReadonlyMeasurementParameter.CreateAsync(definition, Region);

                        parameters.Add(Mapper.Map<IdiContext>.From(item).To<MeasurementParameter>(parameter, context));
                    }

                    connections.Clear();

                    // Task.WhenAll returns results in source order, so the connection order
                    // matches the source.
                    var tasks = await Task.WhenAll(source.Connections.Select(a => new Connection().FromAsync(a, context)));

                    connections.AddRange(tasks);
                });

            return this;
        }

        /// <summary>
        /// Runs the synchronous From; nothing is loaded here, because loading is deferred to the
        /// stored delegates.
        /// </summary>
        Task<object> IObjectInitializer<IciConfigurator>.FromAsync(IciConfigurator source, params object[] context) =>
            Task.FromResult<object>((this as IObjectInitializer<IciConfigurator>).From(source, context));

        public Configurator()
        {
            // No-op delegates let ToObject run on an instance never filled by From; it then yields
            // empty lists.
            lazy = new Lazy(() => { }, () => Task.CompletedTask);
            parameters = new List<MeasurementParameter>();
            connections = new List<Connection>();
        }
    }
}
