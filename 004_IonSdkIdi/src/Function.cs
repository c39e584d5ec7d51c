/*
 * Represents a function as a list of measurement parameters, reads its name and lead count from
 * two of them, and converts it to and from IciFunction. From maps the source's own fields at once
 * but defers building the parameter list to a Framework.Lazy that holds a synchronous and an
 * asynchronous loader. Parameters and GetParameters go through that Lazy, while ToObject forces
 * LoadAll before it reads the field directly. Name and NumberOfLeads are computed from the
 * parameters on first read and then kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.Configurator;
using Ion.Sdk.Framework.Mapper;

namespace Ion.Sdk.Idi
{
    public sealed class Function : IObjectInitializer<IciFunction>
    {
        private Ion.Sdk.Framework.Lazy lazy;
        private readonly List<MeasurementParameter> parameters;
        private string name;
        private int? numberOfLeads;

        /// <summary>
        /// These are the ids of the parameters that hold the lead count and the name, as read by
        /// NumberOfLeads and Name.
        /// </summary>
        internal static class ParameterId
        {
            public const int AP_BF_Single_Function_Leads = 383;
            public const int AP_BF_Single_Function_Name = 384;
        }

        public IEnumerable<MeasurementParameter> Parameters
        {
            get
            {
                return lazy.Get(parameters);
            }
        }

        internal List<MeasurementParameter> GetParameters()
        {
            return lazy.Get(parameters);
        }

        public string Name
        {
            get
            {
                if (name == null)
                {
                    // A missing parameter or value gives an empty string, which is not null, so
                    // the lookup happens only once.
                    name = Parameters.Get(ParameterId.AP_BF_Single_Function_Name)?.Value?.GetText() ?? string.Empty;
                }
                return name;
            }
        }

        public int NumberOfLeads
        {
            get
            {
                if (numberOfLeads == null)
                {
                    // A missing parameter or value gives 0, and text that is not an integer makes
                    // int.Parse throw FormatException.
                    numberOfLeads = int.Parse(Parameters.Get(ParameterId.AP_BF_Single_Function_Leads)?.Value?.GetText() ?? "0");
                }
                return numberOfLeads.Value;
            }
        }

        IciFunction IObjectInitializer<IciFunction>.ToObject()
        {
            IciFunction result = Map<IdiContext>.From(this).To<IciFunction>();
            // The parameters field is read directly on the next line, so the deferred loaders must
            // run first. Only parameters that have a value are copied.
            lazy.LoadAll();
            result.Parameters.AddRange(parameters.Where(a => a.Value != null).Select(a => Map<IdiContext>.From(a).To<Ion.Sdk.Ici.Data.Measurements.IciParameter>()));
            return result;
        }

        Task<IciFunction> IObjectInitializer<IciFunction>.ToObjectAsync()
        {
            return Task.FromResult(((IObjectInitializer<IciFunction>)this).ToObject());
        }

        [Obsolete]
        object IObjectInitializer<IciFunction>.From(IciFunction source, params object[] args)
        {
            // OfType matches boxed Region values. FirstOrDefault yields null when args holds no
            // Region, and that case is rejected below.
            var region = args.OfType<Region?>().FirstOrDefault();
            if (region == null)
            {
                throw new ArgumentException($"'{nameof(region)}' cannot be null.", $"{nameof(args)}");
            }
            Map<IdiContext>.From(source).To(this);
            // Both loaders capture source and region and read source.Parameters only when they
            // run. Each clears the list first, so a repeated load does not add duplicate entries.
            // For example, source ids 10 and 99, where only 10 is in the index, give a read-only
            // parameter for 10 and an unknown one for 99, in source order.
            Action lazyInitializer = () =>
            {
                Dictionary<int, ParameterInfo> index = DataDisplayInfos.MeasurementParameterInfoList.GetIndex();
                parameters.Clear();
                foreach (Ion.Sdk.Ici.Data.Measurements.IciParameter item in source.Parameters)
                {
                    // TryGetValue leaves info null for an id that is not in the index, which
                    // selects the unknown-parameter path.
                    index.TryGetValue(item.ParameterId, out ParameterInfo info);
                    MeasurementParameter parameter;
                    if (info == null)
                    {
                        parameter = UnknownMeasurementParameter.Create(item.ParameterId, region.Value);
                    }
                    else
                    {
                        parameter = ReadonlyMeasurementParameter.Create(info, region.Value);
                    }
                    parameters.Add(Map<IdiContext>.From(item).To(parameter));
                }
            };
            Func<Task> lazyInitializerAsync = async () =>
            {
                Dictionary<int, ParameterInfo> index = (await DataDisplayInfosAsync.GetAllMeasurementParameterInfos()).OfType<ParameterInfo>().GetIndex();
                parameters.Clear();
                foreach (Ion.Sdk.Ici.Data.Measurements.IciParameter item in source.Parameters)
                {
                    index.TryGetValue(item.ParameterId, out ParameterInfo info);
                    MeasurementParameter parameter;
                    if (info == null)
                    {
                        parameter = await UnknownMeasurementParameter.CreateAsync(item.ParameterId, region.Value);
                    }
                    else
                    {
                        parameter = await ReadonlyMeasurementParameter.CreateAsync(info, region.Value);
                    }
                    parameters.Add(Map<IdiContext>.From(item).To(parameter));
                }
            };

            lazy = new Framework.Lazy(lazyInitializer, lazyInitializerAsync);

            return this;
        }

        Task<object> IObjectInitializer<IciFunction>.FromAsync(IciFunction source, params object[] args)
        {
            return Task.FromResult(((IObjectInitializer<IciFunction>)this).From(source, args));
        }

        public Function()
        {
            parameters = new List<MeasurementParameter>();
            // Loaders that do nothing keep lazy non-null for a Function that From never filled.
            lazy = new Framework.Lazy(loadAllDelegate: () => { }, loadAllAsyncDelegate: () => Task.CompletedTask);
        }
    }
}
