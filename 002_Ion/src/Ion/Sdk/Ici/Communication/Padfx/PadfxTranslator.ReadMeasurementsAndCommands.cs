/*
 * Turns XML elements into measurement objects and auto-sequence commands. Each value is read
 * through an XmlHelpers callback that writes into a new object, so properties are filled field by
 * field. ExtractMeasurement reads the header fields and then passes each Param, Result, Graph and
 * Limit child to its own extractor. ExtractMeasurementParameter decides which parameter subtype to
 * build and then rounds one bifacial value. Standard commands gather their parameters through
 * ExtractAutotestCommandParameter. Measurement commands gather tests through
 * ExtractTestExcludingAutoSequence.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using PadfxConstants = global::XmlHelpers.FormatTags;

// ReSharper disable once CheckNamespace
namespace Ion.Sdk.Ici.Communication.Padfx
{
    /// <summary>
    ///     Padfx - Measurements Xml ConversionParameters Class
    /// </summary>
    internal static partial class PadfxTranslator
    {
        #region Measurements

        /// <summary>
        /// Uses the generic-value parser when a GenericValue child element is present, and the
        /// general-value parser otherwise. The ID attribute is read after construction, so it is
        /// set on whichever subtype was built.
        /// </summary>
        public static IciBaseParameter ExtractMeasurementParameter(XElement xElement)
        {
            IciBaseParameter parameter;
            var containsGenericValue = xElement.Element("GenericValue") != null;

            if (containsGenericValue)
            {
                parameter = ExtractMeasurementParameterWithGenericValue(xElement);
            }
            else
            {
                parameter = ExtractMeasurementParameterWithGeneralValue(xElement);
            }

            XmlHelpers.ReadIntValue(value => parameter.ParameterId = value, xElement.Attribute("ID"));

            // The result is not reassigned because RoundBifacialityFactor changes the matching
            // value in place and returns the same instance.
            parameter.RoundBifacialityFactor(32, 522);

            return parameter;
        }

        /// <summary>
        /// Does nothing unless the parameter is a generic-value parameter whose ParameterId equals
        /// moduleParameterId. It then rounds the first value whose Id equals bifacialityFactorId to
        /// two decimals and rewrites it as text. For example, "1.2345" becomes "1.23" and "0.7"
        /// becomes "0.70". Math.Round rounds midpoints to even by default, so "0.125" becomes
        /// "0.12".
        /// </summary>
        public static IciBaseParameter RoundBifacialityFactor(
            this IciBaseParameter parameter,
            int moduleParameterId,
            int bifacialityFactorId)
        {
            const int decimalsLimit = 2;

            if (parameter is not IciBaseParameterWithGenericValue parameterWithValue
                || parameterWithValue.ParameterId != moduleParameterId)
            {
                return parameter;
            }

            IciBaseParameterWithGenericValue.GenericValue value = parameterWithValue
                                                                  .Values
                                                                  .FirstOrDefault(
                                                                      x => x.Id == bifacialityFactorId);

            // Only a decimal point is allowed by the number style, so text with a sign, an
            // exponent or thousands separators fails to parse. That value is then left untouched,
            // as is a parameter with no matching value.
            if (value == null
                || !double.TryParse(
                    value.Value,
                    NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture,
                    out double bifacialityFactor))
            {
                return parameter;
            }

            value.Value = Math.Round(
                    bifacialityFactor,
                    decimalsLimit)
                            .ToString("0.00", CultureInfo.InvariantCulture);

            return parameter;
        }

        /// <summary>
        /// Builds a measurement from attributes and child elements. A configurator is added only
        /// when a Configurator element exists.
        /// </summary>
        public static IciMeasurement ExtractMeasurement(XElement xElement)
        {
            XElement configuratorElement = xElement.Element("Configurator");

            IciMeasurement measurement = new();

            XmlHelpers.ReadTextValue(value => measurement.Guid = value, xElement.Attribute(PadfxConstants.MeasurementGuid));
            XmlHelpers.ReadTextValue(value => measurement.BaseGuid = value, xElement.Element("Guid"));
            XmlHelpers.ReadTextValue(
                value =>
                {
                    // Convert.ToInt32 throws on non-numeric text. The cast to GeneralStatus does
                    // not check that the number is a defined member.
                    measurement.Status = (GeneralStatus)Convert.ToInt32(value);
                },
                xElement.Element("Status"));
            // A direct InstrID child and the InstrID entries under the instrument group are both
            // appended, so InstrumentGuids can receive entries from both places.
            XmlHelpers.ReadTextValue(value => measurement.InstrumentGuids.Add(value), xElement.Element("InstrID"));
            XmlHelpers.GetChildElements(
                xElement,
                PadfxConstants.MeasurementInstrumentGuids,
                "InstrID",
                elements => measurement.InstrumentGuids.AddRange(
                    elements.Select(element => element.Value)));
            XmlHelpers.ReadTextValue(value => measurement.Comment = value, xElement.Element("Comment"));
            XmlHelpers.ReadTextValue(value => measurement.UserGuid = value, xElement.Element("Creator"));

            // Configurator
            if (configuratorElement != null)
            {
                measurement.Configurator = ExtractConfigurator(configuratorElement);
            }

            // Each Param goes through ExtractMeasurementParameter, so the bifaciality rounding
            // also applies to parameters read here.
            XmlHelpers.GetChildElements(
                xElement,
                PadfxConstants.MeasurementParameters,
                "Param",
                elements => measurement.Parameters.AddRange(
                    elements.Select(ExtractMeasurementParameter)));

            XmlHelpers.GetChildElements(
                xElement,
                PadfxConstants.MeasurementResults,
                "Result",
                elements => measurement.Results.AddRange(
                    elements.Select(ExtractStandardMeasurementResult)));

            XmlHelpers.GetChildElements(
                xElement,
                PadfxConstants.MeasurementGraphs,
                "Graph",
                elements => measurement.Graphs.AddRange(
                    elements.Select(ExtractMeasurementGraph)));

            XmlHelpers.GetChildElements(
                xElement,
                PadfxConstants.MeasurementLimits,
                "Limit",
                elements => measurement.Limits.AddRange(
                    elements.Select(ExtractMeasurementLimit)));

            XmlHelpers.ReadIntValue(
                value =>
                {
                    measurement.MeasurementId = value;
                },
                xElement.Element("Id"));

            // Return the new Measurement Object
            return measurement;
        }

        #endregion

        #region Tests

        /// <summary>
        /// Reads an ID attribute, a Value text and an optional OnTheFly flag.
        /// </summary>
        public static IciAutoSequenceCommandParameter ExtractAutotestCommandParameter(XElement xElement)
        {
            IciAutoSequenceCommandParameter parameter = new();

            XmlHelpers.ReadIntValue(
                value =>
                {
                    parameter.Id = value;
                },
                xElement.Attribute("ID"));
            XmlHelpers.ReadTextValue(value => parameter.Value = value, xElement.Element("Value"));
            // Empty text gives null. Any other text goes through bool.Parse, which accepts "true"
            // or "false" in any letter case but throws on text such as "1" or "yes".
            XmlHelpers.ReadTextValue(
                value => parameter.OnTheFly = string.IsNullOrEmpty(value)
                                                  ? null
                                                  : bool.Parse(value),
                xElement.Element("OnTheFly"));

            return parameter;
        }

        /// <summary>
        /// Reads the Type attribute, the Index and Id elements, and the command's Param children.
        /// </summary>
        public static IciStandardAutoSequenceCommand ExtractStandardAutotestCommand(XElement xElement)
        {
            IciStandardAutoSequenceCommand command = new();

            XmlHelpers.ReadTextValue(
                value =>
                {
                    command.Type = value;
                },
                xElement.Attribute("Type"));

            XmlHelpers.ReadIntValue(
                value =>
                {
                    command.Index = value;
                },
                xElement.Element("Index"));

            XmlHelpers.ReadIntValue(value => command.Id = value, xElement.Element("Id"));

            XmlHelpers.GetChildElements(
                xElement,
                PadfxConstants.AutoTest.Command.Parameters,
                "Param",
                elements => command.Parameters.AddRange(
                    elements.Select(ExtractAutotestCommandParameter)
                            .Where(value => value != null)));
            return command;
        }

        public static IciMeasurementAutoSequenceCommand ExtractMeasurementAutotestCommand(XElement xElement)
        {
            IciMeasurementAutoSequenceCommand command = new();

            XmlHelpers.ReadIntValue(
                value =>
                {
                    command.Index = value;
                },
                xElement.Element("Index"));

            // Only children whose names match one of the three test or inspection tags are passed
            // to ExtractTestExcludingAutoSequence. Null results are dropped before being added.
            XmlHelpers.FilterChildElements(
                xElement,
                PadfxConstants.AutoTest.Command.Tests,
                new[] { PadfxConstants.SingleTest, PadfxConstants.PredefinedInspection, PadfxConstants.CustomInspection },
                elements => command.Tests.AddRange(
                    elements.Select(ExtractTestExcludingAutoSequence)
                            .Where(value => value != null)));
            return command;
        }

        /// <summary>
        /// Runs the synchronous extraction on a thread-pool thread. Any exception it raises
        /// surfaces when the returned task is awaited.
        /// </summary>
        public static Task<IciMeasurementAutoSequenceCommand> ExtractMeasurementAutotestCommandAsync(XElement xElement)
            => Task.Run(() => ExtractMeasurementAutotestCommand(xElement));

        #endregion
    }
}
