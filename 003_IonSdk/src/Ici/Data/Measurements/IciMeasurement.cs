/*
 * Holds one measurement with its parameters, results, limits, graphs and optional configurator,
 * filled by the reflection mapper and duplicated by Copy. When Map.To fills it, MeasurementId and
 * UserGuid are read from source properties BaseId and User, falling back to their own names if the
 * source lacks them. The four get-only lists have neither setter nor mapped backing field, so the
 * mapper skips them.
 */
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework.Mapper;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Configurator;

namespace Ion.Sdk.Ici.Data.Measurements
{
    /// <summary>
    /// One measurement with its parameters, results, limits, graphs and optional configurator.
    /// </summary>
    internal class IciMeasurement : IciDataObject<IciMeasurement>
    {
        [Map(Source = "BaseId")]
        public int MeasurementId { get; set; }

        public string Guid { get; set; }

        public string BaseGuid { get; set; }

        public List<string> InstrumentGuids { get; set; } = new List<string>();

        [Map(Source = "User")]
        public string UserGuid { get; set; }

        public GeneralStatus Status { get; set; }

        public string Comment { get; set; }

        public List<IciBaseParameter> Parameters { get; } = new List<IciBaseParameter>();

        public List<IciMeasurementResult> Results { get; } = new List<IciMeasurementResult>();

        public List<IciMeasurementLimit> Limits { get; } = new List<IciMeasurementLimit>();

        public List<IciMeasurementGraph> Graphs { get; } = new List<IciMeasurementGraph>();

        /// <summary>
        /// Null when the measurement has no configurator.
        /// </summary>
        public IciConfigurator Configurator { get; set; }

        /// <summary>
        /// Deep copy. The copy gets its own lists, each element is copied through its own Copy in
        /// the same order, and the configurator is copied only when set.
        /// </summary>
        public override IciMeasurement Copy()
        {
            var copy = new IciMeasurement
            {
                MeasurementId = MeasurementId,
                Guid = Guid,
                BaseGuid = BaseGuid,
                UserGuid = UserGuid,
                Status = Status,
                Comment = Comment,
                Configurator = Configurator?.Copy(),
            };

            // The get-only lists cannot be assigned in the initializer, so they are filled after
            // it. The guid strings themselves are shared, not cloned.
            copy.InstrumentGuids.AddRange(InstrumentGuids);
            copy.Parameters.AddRange(Parameters.Select(a => a.Copy()));
            copy.Results.AddRange(Results.Select(a => a.Copy()));
            copy.Limits.AddRange(Limits.Select(a => a.Copy()));
            copy.Graphs.AddRange(Graphs.Select(a => a.Copy()));
            return copy;
        }
    }
}
