/*
 * Three-level configuration tree: a configurator holds connections and parameters, each connection
 * holds parameters and functions, and each function holds parameters. Copy fills new lists by
 * calling Copy on each element in order, so the copied tree never shares list objects with the
 * source.
 */
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Data.Measurements;

namespace Ion.Sdk.Ici.Data.Configurator
{
    internal class IciConfigurator : IciDataObject<IciConfigurator>
    {
        public override IciConfigurator Copy()
        {
            var copy = new IciConfigurator();
            copy.Connections.AddRange(Connections.Select(a => a.Copy()));
            copy.Parameters.AddRange(Parameters.Select(a => a.Copy()));
            return copy;
        }

        /// <summary>
        /// These getter-only lists are created with the object, so they are never null and are
        /// filled in place rather than replaced.
        /// </summary>
        public List<IciConnection> Connections { get; } = new List<IciConnection>();

        public List<IciParameter> Parameters { get; } = new List<IciParameter>();
    }

    internal class IciConnection : IciDataObject<IciConnection>
    {
        public override IciConnection Copy()
        {
            var copy = new IciConnection();
            copy.Parameters.AddRange(Parameters.Select(a => a.Copy()));
            copy.Functions.AddRange(Functions.Select(a => a.Copy()));
            return copy;
        }

        public List<IciParameter> Parameters { get; } = new List<IciParameter>();

        public List<IciFunction> Functions { get; } = new List<IciFunction>();
    }

    internal class IciFunction : IciDataObject<IciFunction>
    {
        public override IciFunction Copy()
        {
            var copy = new IciFunction();
            copy.Parameters.AddRange(Parameters.Select(a => a.Copy()));
            return copy;
        }

        public List<IciParameter> Parameters { get; } = new List<IciParameter>();
    }

}
