/*
 * Connection is a deferred view of an IciConnection. From copies the source's mapped fields, then
 * replaces the Lazy with sync and async loaders that build the parameter and function lists from
 * the source when the lists are requested through the Lazy. A parameter whose id is in the
 * measurement-parameter info index becomes a readonly parameter, and any other id becomes an
 * unknown parameter, both bound to the Region passed in context. Name, ConnectionType and
 * NumberOfLeads read from the loaded parameters and cache their result, while ToObject and
 * ToObjectAsync force every load before mapping back to an IciConnection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using Ion.Sdk.Framework.Mapper;
using Ion.Sdk.Framework;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Configurator;

namespace Ion.Sdk.Idi
{
    public sealed class Connection : IObjectInitializer<IciConnection>
    {
        internal static class ParameterId
        {
            public const int Connection_Type = 379;
            public const int Connection_Name = 380;
            public const int Connection_Serial_Number = 381;
            public const int Connection_Number_Of_Leads = 382;

            public static Int32[] GetAll()
            {
                return new Int32[]
                {
                     Connection_Type,
                     Connection_Name,
                     Connection_Number_Of_Leads,
                     Connection_Serial_Number,
                };
            }
        }

        /// <summary>
        /// Not readonly because From swaps in a loader bound to the source, replacing the no-op one
        /// from the constructor.
        /// </summary>
        private Ion.Sdk.Framework.Lazy lazy;

        private readonly List<MeasurementParameter> parameters;
        private readonly List<Function> functions;

        public IEnumerable<MeasurementParameter> Parameters => this.lazy.Get(this.parameters);

        public IEnumerable<Function> Functions => this.lazy.Get(this.functions);

        private String name;

        /// <summary>
        /// The literal 380 is Connection_Name; a missing parameter or value yields an empty string,
        /// which is non-null and so is cached like any other result.
        /// </summary>
        public String Name => this.name ?? (this.name = this.Parameters.Get(380)?.Value?.GetText() ?? String.Empty);

        private String connectionType;

        public String ConnectionType => this.connectionType ?? (this.connectionType = this.Parameters.Get(379)?.Value?.GetText() ?? String.Empty);

        private Int32? numberOfLeads;

        /// <summary>
        /// A missing parameter falls back to "0", giving 0; non-numeric text makes Int32.Parse
        /// throw FormatException, and the field stays null so the next read parses again.
        /// </summary>
        public Int32 NumberOfLeads => this.numberOfLeads ?? (this.numberOfLeads = Int32.Parse(this.Parameters.Get(382)?.Value?.GetText() ?? "0")).Value;

        public async Task<IEnumerable<MeasurementParameter>> GetParametersAsync()
        {
            return (await this.lazy.GetAsync(this.parameters)).AsEnumerable();
        }

        public async Task<IEnumerable<Function>> GetFunctionsAsync()
        {
            return (await this.lazy.GetAsync(this.functions)).AsEnumerable();
        }

        internal List<MeasurementParameter> GetParametersList()
        {
            return this.lazy.Get(this.parameters);
        }

        internal Task<List<MeasurementParameter>> GetParametersListAsync()
        {
            return this.lazy.GetAsync(this.parameters);
        }

        internal List<Function> GetFunctionsList()
        {
            return this.lazy.Get(this.functions);
        }

        internal Task<List<Function>> GetFunctionsListAsync()
        {
            return this.lazy.GetAsync(this.functions);
        }

        IciConnection IObjectInitializer<IciConnection>.ToObject()
        {
            var target = Map<IdiContext>.From(this).To<IciConnection>();
            // The lists below are read directly rather than through lazy.Get, so LoadAll must run
            // first or they could still be empty.
            this.lazy.LoadAll();

            // Parameters with a null Value are dropped, so the result can hold fewer parameters
            // than were loaded.
            target.Parameters.AddRange(this.parameters.Where(a => a.Value != null).Select(a => Map<IdiContext>.From(a).To<Ion.Sdk.Ici.Data.Measurements.IciParameter>()));
            target.Functions.AddRange(this.functions.Select(a => ObjectInitializerExtensions.ToObject<IciFunction>(a)));

            return target;
        }

        async Task<IciConnection> IObjectInitializer<IciConnection>.ToObjectAsync()
        {
            var target = Map<IdiContext>.From(this).To<IciConnection>();
            await this.lazy.LoadAllAsync();

            target.Parameters.AddRange(this.parameters.Where(a => a.Value != null).Select(a => Map<IdiContext>.From(a).To<Ion.Sdk.Ici.Data.Measurements.IciParameter>()));

            // Functions are converted one at a time and awaited in order, keeping their original
            // sequence.
            foreach (var variable in this.functions)
            {
                target.Functions.Add(await ObjectInitializerExtensions.ToObjectAsync<IciFunction>(variable));
            }

            return target;
        }

        Object IObjectInitializer<IciConnection>.From(IciConnection source, params Object[] context)
        {
            // A boxed Region matches OfType<Region?>, so region is null only when context holds no
            // Region at all.
            var region = context.OfType<Region?>().FirstOrDefault();

            if (region is null)
            {
                throw new ArgumentException("The connection object can be initialized only with a specified region.", nameof(context));
            }

            Map<IdiContext>.From(source).To(this);

            // Both loaders capture source, region and context, and each clears its list before
            // filling it, so running a loader again rebuilds rather than duplicates.
            this.lazy = new Ion.Sdk.Framework.Lazy(() =>
            {
                // The index maps a parameter id to its ParameterInfo; ids absent from it take the
                // unknown-parameter branch.
                var index = DataDisplayInfos.MeasurementParameterInfoList.GetIndex<ParameterInfo>();

                this.parameters.Clear();
                foreach (var variable in source.Parameters)
                {
                    var info = index.TryGetValue(variable.ParameterId, out var item) ? item : null;
                    var instance = info is null ? (MeasurementParameter)UnknownMeasurementParameter.Create(variable.ParameterId, region.Value) : ReadonlyMeasurementParameter.Create(info, region.Value);

                    this.parameters.Add(Map<IdiContext>.From(variable).To<MeasurementParameter>(instance));
                }

                this.functions.Clear();
                // Every nested Function is initialized with the same context, so the region
                // reaches them as well.
                this.functions.AddRange(source.Functions.Select(a => ObjectInitializerExtensions.From(new Function(), a, context)));
            }
            ,
            async () =>
            {
                // The async path takes its infos from the async source and keeps only
                // ParameterInfo entries before indexing them.
                var index = (await DataDisplayInfosAsync.GetAllMeasurementParameterInfos()).OfType<ParameterInfo>().GetIndex<ParameterInfo>();

                this.parameters.Clear();
                foreach (var variable in source.Parameters)
                {
                    var info = index.TryGetValue(variable.ParameterId, out var item) ? item : null;
                    var instance = info is null ? (MeasurementParameter)await UnknownMeasurementParameter.CreateAsync(variable.ParameterId, region.Value) : await ReadonlyMeasurementParameter.CreateAsync(info, region.Value);

                    this.parameters.Add(Map<IdiContext>.From(variable).To<MeasurementParameter>(instance));
                }

                this.functions.Clear();
                this.functions.AddRange(source.Functions.Select(a => ObjectInitializerExtensions.From(new Function(), a, context)));
            });

            return this;
        }

        System.Threading.Tasks.Task<Object> IObjectInitializer<IciConnection>.FromAsync(IciConnection source, params Object[] context)
        {
            // From only installs loaders and loads nothing, so it runs synchronously; a missing
            // region throws before any task is created.
            return Task.FromResult(((IObjectInitializer<IciConnection>)this).From(source, context));
        }

        public Connection()
        {
            // No-op loaders keep Parameters and Functions returning empty lists until From
            // installs real ones.
            this.lazy = new Ion.Sdk.Framework.Lazy(() =>
            {
            },
            () => Task.CompletedTask);

            this.parameters = new List<MeasurementParameter>();
            this.functions = new List<Function>();
        }
    }
}
