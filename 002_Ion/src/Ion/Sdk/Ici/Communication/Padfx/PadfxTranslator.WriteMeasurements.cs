/*
 * Builds LINQ to XML elements for measurements and predefined inspections. GenerateMeasurement
 * assembles one measurement element from its fields, handing each parameter to
 * GenerateMeasurementParameter, which picks the general-value or generic-value layout by the
 * parameter's runtime type. Optional parts are produced as null, and LINQ to XML skips null
 * content, so those elements are simply left out. A predefined inspection flattens its tree of
 * children through GetFlatInspections and writes each child as its id plus an enum id looked up in
 * DataDisplayInfos.
 */
namespace Ion.Sdk.Ici.Communication.Padfx
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Ion.Sdk.Ddr;
    using Ion.Sdk.Ici.Data.Common;
    using Ion.Sdk.Ici.Data.Measurements;
    using Ion.Sdk.Ici.Data.Tests;
    using PadfxConstants = global::XmlHelpers.FormatTags;

    internal static partial class PadfxTranslator
    {
        /// <summary>
        /// Writes the parameter id as an attribute and the value as a single child element; the
        /// value is added as XElement content, so its text comes from LINQ to XML's content
        /// conversion.
        /// </summary>
        public static XElement GenerateMeasurementParameterWithGeneralValue(IciBaseParameterWithGeneralValue measurementParameter)
        {
            return new XElement(
                PadfxConstants.MeasurementParameter,
                new XAttribute(PadfxConstants.MeasurementParameterId, measurementParameter.ParameterId),
                new XElement(PadfxConstants.MeasurementParameterValue, measurementParameter.Value));
        }

        public static XElement GenerateMeasurementParameterGenericValue(IciBaseParameterWithGenericValue.GenericValue gv)
        {
            // Returning null for a null or empty value lets the Where filter in
            // GenerateMeasurementParameterWithGenericValue drop the entry, so no element with
            // empty text is written.
            if (string.IsNullOrEmpty(gv.Value))
            {
                return null;
            }

            return new XElement(PadfxConstants.MeasurementParameterGenericValue,
                                new XAttribute(PadfxConstants.MeasurementParameterGenericValueId, gv.Id),
                                gv.Value);
        }

        /// <summary>
        /// The value type is written by its enum member name. Enum.GetName returns null for a
        /// number that is not a defined member, and the XAttribute constructor throws
        /// ArgumentNullException on a null value.
        /// </summary>
        public static XElement GenerateMeasurementParameterWithGenericValue(IciBaseParameterWithGenericValue measurementParameter)
        {
            return new XElement(
                PadfxConstants.MeasurementParameterWithGenericValue,
                new XAttribute(
                    PadfxConstants.MeasurementParameterWithGenericValueId,
                    measurementParameter.ParameterId),
                new XElement(
                    PadfxConstants.MeasurementParameterWithGenericValueValues,
                    new XAttribute(
                        PadfxConstants.MeasurementParameterWithGenericValueType,
                        Enum.GetName(typeof(IciBaseParameterWithGenericValue.GenericValueType), measurementParameter.Type)),
                    measurementParameter.Values.Select(GenerateMeasurementParameterGenericValue)
                                 .Where(value => value != null)));
        }

        /// <summary>
        /// General-value parameters are tested first. Any other parameter type yields null, and the
        /// caller's XElement ignores it, so that parameter is left out of the output without an
        /// error.
        /// </summary>
        public static XElement GenerateMeasurementParameter(IciBaseParameter measurementParameter)
        {
            if (measurementParameter is IciBaseParameterWithGeneralValue generalValue)
            {
                return GenerateMeasurementParameterWithGeneralValue(generalValue);
            }

            if (!(measurementParameter is IciBaseParameterWithGenericValue genericValue))
            {
                return null;
            }

            return GenerateMeasurementParameterWithGenericValue(genericValue);
        }

        /// <summary>
        /// Each conditional that yields null removes that element from the output. A null Guid is
        /// written as an empty attribute rather than left out. BaseGuid is tested only for null, so
        /// an empty string still writes its element, while UserGuid and Comment are left out when
        /// null or empty. Status is written as its integer value; skipConfigurator leaves out the
        /// configurator element entirely.
        /// </summary>
        public static XElement GenerateMeasurement(IciMeasurement measurement, bool skipConfigurator = false)
        {
            return new XElement(
                PadfxConstants.Measurement,
                new XAttribute(PadfxConstants.MeasurementGuid, measurement.Guid ?? ""),
                new XElement(PadfxConstants.MeasurementPlanningId, measurement.MeasurementId),
                measurement.BaseGuid != null ? new XElement(PadfxConstants.MeasurementBaseGuid, measurement.BaseGuid) : null,
                WhenNotEmpty(
                    new XElement(PadfxConstants.MeasurementInstrumentGuids, measurement.InstrumentGuids.Select(id => new XElement(PadfxConstants.MeasurementInstrumentGuid, id)))),
                !string.IsNullOrEmpty(measurement.UserGuid) ? new XElement(PadfxConstants.MeasurementUserGuid, measurement.UserGuid) : null,
                skipConfigurator ? null : GenerateConfigurator(measurement.Configurator),
                WhenNotEmpty(
                    new XElement(
                        PadfxConstants.MeasurementParameters,
                        measurement.Parameters.Select(GenerateMeasurementParameter))),
                WhenNotEmpty(
                    new XElement(
                        PadfxConstants.MeasurementLimits,
                        measurement.Limits.Select(GenerateMeasurementLimit))),
                WhenNotEmpty(
                    new XElement(
                        PadfxConstants.MeasurementResults,
                        measurement.Results.Select(GenerateMeasurementResult))),
                WhenNotEmpty(
                    new XElement(
                        PadfxConstants.MeasurementGraphs,
                        measurement.Graphs.Select(GenerateMeasurementGraph))),
                new XElement(PadfxConstants.MeasurementStatus, ((int)measurement.Status).ToString()),
                !string.IsNullOrEmpty(measurement.Comment) ? new XElement(PadfxConstants.MeasurementComment, measurement.Comment) : null);
        }

        /// <summary>
        /// Pre-order depth-first flattening: the item comes first, then each child's subtree in
        /// order. For example, A with children B (which has child C) and D yields A, B, C, D.
        /// Recursion depth equals the tree depth, and the result is built eagerly as a list.
        /// </summary>
        internal static IEnumerable<T> GetFlatInspections<T>(T item)
            where T : IciInspection<T>
        {
            var result = new List<T> { item };

            foreach (var child in item.Children)
            {
                result.AddRange(GetFlatInspections(child));
            }

            return result;
        }

        /// <summary>
        /// Concatenates the flattened subtree of each root in list order, so an empty list gives an
        /// empty sequence.
        /// </summary>
        internal static IEnumerable<T> GetFlatInspections<T>(List<T> list)
            where T : IciInspection<T>
        {
            var result = new List<T>();

            foreach (var item in list)
            {
                result.AddRange(GetFlatInspections(item));
            }

            return result;
        }

        /// <summary>
        /// Only inspection.Children is flattened, so the inspection itself is not repeated as a
        /// child, while nested descendants at every depth become siblings under one Children
        /// element. The test time is written with a literal T separator and no fractional seconds
        /// or offset.
        /// </summary>
        public static XElement GeneratePredefinedInspection(IciPredefinedInspection inspection)
        {
            return new XElement(
                PadfxConstants.PredefinedInspection,
                new XAttribute(PadfxConstants.PredefinedInspectionGuid, inspection.Guid ?? ""),
                new XElement(PadfxConstants.PredefinedInspectionPlanningId, inspection.InspectionId),
                !string.IsNullOrEmpty(inspection.BaseGuid) ? new XElement(PadfxConstants.PredefinedInspectionBaseGuid, inspection.BaseGuid) : null,
                !string.IsNullOrEmpty(inspection.InstrumentGuid) ? new XElement(PadfxConstants.PredefinedInspectionInstrumentGuid, inspection.InstrumentGuid) : null,
                !string.IsNullOrEmpty(inspection.UserGuid) ? new XElement(PadfxConstants.PredefinedInspectionUserGuid, inspection.UserGuid) : null,
                inspection.TestDateTime.HasValue ? new XElement(PadfxConstants.PredefinedInspectionTestDateTime, inspection.TestDateTime.Value.ToString(@"yyyy-MM-dd\THH:mm:ss")) : null,
                new XElement(PadfxConstants.PredefinedInspectionResult, (int)inspection.Status),
                !string.IsNullOrEmpty(inspection.Comment) ? new XElement(PadfxConstants.PredefinedInspectionComment, inspection.Comment) : null,
                new XElement(PadfxConstants.PredefinedInspectionChildren, GetFlatInspections(inspection.Children).Select(GeneratePredefinedInspectionChild)));
        }

        /// <summary>
        /// The local async function contains no await, so it runs synchronously and returns an
        /// already completed task; an exception from GeneratePredefinedInspection ends up inside
        /// the returned task rather than being thrown by this call.
        /// </summary>
        public static Task<XElement> GeneratePredefinedInspectionAsync(IciPredefinedInspection inspection)
        {
            async Task<XElement> GetXElementAsync()
            {
                return GeneratePredefinedInspection(inspection);
            }

            return GetXElementAsync();
        }

        public static XElement GeneratePredefinedInspectionChild(IciPredefinedInspection inspection)
        {
            // Finds the display info whose Id equals the inspection's InspectionId; info is null
            // when there is no match.
            var info = DataDisplayInfos.MeasurementInspectionInfoList.FirstOrDefault(
                ct => ct.Id == inspection.InspectionId);

            // Takes the predefined value whose EnumValue equals the status and falls back to the
            // entry with EnumValue 0. For example, status 3 with no entry for 3 uses the Id of the
            // entry for 0. Without info, the result is null.
            var valueInfo = (info != null ? info.DataTypeInfo.PredefinedValueInfoList.FirstOrDefault(
                ct => ct.EnumValue == (int)inspection.Status) : null) ?? (info != null ? info.DataTypeInfo.PredefinedValueInfoList.FirstOrDefault(
                ct => ct.EnumValue == 0) : null);

            // Falls back to 0 when no info or matching value entry exists.
            var enumId = valueInfo?.Id ?? 0;

            // The child value is the looked-up entry Id, not the raw Status number.
            return new XElement(
                PadfxConstants.PredefinedInspectionChild,
                new XAttribute(
                    PadfxConstants.PredefinedInspectionChildId,
                    inspection.InspectionId),
                new XElement(
                    PadfxConstants.PredefinedInspectionChildValue,
                    enumId));
        }
    }
}
