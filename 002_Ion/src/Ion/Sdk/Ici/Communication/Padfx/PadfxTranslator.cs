/*
 * Turns PADFX XML elements into Ici data objects: instruments, measurement graphs with their
 * streams, axes and points, results, limits, and parameters carrying a general or a generic value.
 * Each Extract method creates an empty object and fills it from named child elements and an "Id"
 * attribute through XmlHelpers callbacks. Graph parsing is nested: ExtractMeasurementGraph hands
 * each "Stream" child to ExtractMeasurementGraphStream, which hands its "Axis" and "Point"
 * children to the axis and point extractors. The methods keep no state between calls.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        /// <summary>
        /// The autotest command type strings are kept apart, so a measurement command can be told
        /// from a plain command.
        /// </summary>
        internal const string MEASUREMENT_AUTOTEST_COMMAND_TYPE = "measurement";
        internal const string STANDARD_AUTOTEST_COMMAND_TYPE = "command";

        /// <summary>
        /// Format version number 2, followed by the names of the property types.
        /// </summary>
        internal const int FORMAT_VERSION = 2;
        internal const string LOCK_PROPERTY_TYPE = "Lock";
        internal const string READONLY_PROPERTY_TYPE = "Readonly";
        internal const string SHORTCUT_PROPERTY_TYPE = "Shortcut";
        public const string UNIQUE_SHORTCUT_PROPERTY_TYPE = "UniqueShortcut";
        internal const string MODIFIED_PROPERTY_TYPE = "Modified";
        internal const string TOUCH_PRETEST_DISABLED_PROPERTY_TYPE = "TouchPretestDisabled";

        /// <summary>
        /// The field is static readonly, so it can only be assigned in a static initializer or
        /// constructor of this partial class.
        /// </summary>
        internal static readonly System.Text.RegularExpressions.Regex ResourceRegex;

        internal static XmlSchemaValidator xmlValidatorBasic;
        internal static XmlSchemaValidator xmlValidatorFull;

        /// <summary>
        /// Copies nine child elements, looked up by name, onto a new IciInstrument. Only
        /// CalibrationDate is converted, by DateTimeParseFactory.ParseDateTimeExact; the other
        /// values are stored as the text that ReadTextValue hands to each setter.
        /// </summary>
        public static IciInstrument ExtractInstrument(XElement xElement)
        {
            IciInstrument instrument = new IciInstrument();
            
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.Name = value), xElement.Element((XName)"Name"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.MiName = value), xElement.Element((XName)"MiName"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.SerialNumber = value), xElement.Element((XName)"SerialNumber"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.UserData = value), xElement.Element((XName)"UserData"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.SoftwareVersion = value), xElement.Element((XName)"SoftwareVersion"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.ProfileCode = value), xElement.Element((XName)"ProfileCode"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.HardwareVersion = value), xElement.Element((XName)"HardwareVersion"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.CalibrationDate = DateTimeParseFactory.ParseDateTimeExact(value)), xElement.Element((XName)"CalibrationDate"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => instrument.Guid = value), xElement.Element((XName)"Guid"));
            return instrument;
        }

        /// <summary>
        /// A point is one semicolon-separated string, and each piece is kept as text in Components,
        /// in order.
        /// </summary>
        public static IciMeasurementGraphStreamPoint ExtractMeasurementGraphStreamPoint(XElement xElement)
        {
            IciMeasurementGraphStreamPoint graphPoint = new IciMeasurementGraphStreamPoint();
            // XElement.Value returns the concatenated descendant text, or an empty string. So
            // "1.5;2;3" yields three components, and an empty element yields one empty component.
            string[] strArray = xElement.Value?.Split(';');
            if (strArray != null)
                graphPoint.Components.AddRange((IEnumerable<string>)strArray);
            return graphPoint;
        }

        /// <summary>
        /// The axis number is an "Id" attribute, while Min and Max are child elements kept as
        /// unparsed text.
        /// </summary>
        public static IciMeasurementGraphStreamAxis ExtractMeasurementGraphAxis(XElement xElement)
        {
            IciMeasurementGraphStreamAxis measurementAxis = new IciMeasurementGraphStreamAxis();
            XmlHelpers.ReadIntValue<XAttribute>((Action<int>)(value => measurementAxis.AxisId = value), xElement.Attribute((XName)"Id"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => measurementAxis.Min = value), xElement.Element((XName)"Min"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => measurementAxis.Max = value), xElement.Element((XName)"Max"));
            return measurementAxis;
        }

        /// <summary>
        /// Axes are added before Points. Each child element list is projected lazily with Select,
        /// and AddRange runs the projection.
        /// </summary>
        public static IciMeasurementGraphStream ExtractMeasurementGraphStream(XElement xElement)
        {
            IciMeasurementGraphStream measurementStream = new IciMeasurementGraphStream();
            XmlHelpers.ReadIntValue<XAttribute>((Action<int>)(value => measurementStream.StreamId = value), xElement.Attribute((XName)"Id"));
            XmlHelpers.GetChildElements(xElement, "Axis", (string)null, (Action<IEnumerable<XElement>>)(elements => measurementStream.Axes.AddRange(elements.Select<XElement, IciMeasurementGraphStreamAxis>(new Func<XElement, IciMeasurementGraphStreamAxis>(PadfxTranslator.ExtractMeasurementGraphAxis)))));
            XmlHelpers.GetChildElements(xElement, "Point", (string)null, (Action<IEnumerable<XElement>>)(elements => measurementStream.Points.AddRange(elements.Select<XElement, IciMeasurementGraphStreamPoint>(new Func<XElement, IciMeasurementGraphStreamPoint>(PadfxTranslator.ExtractMeasurementGraphStreamPoint)))));
            return measurementStream;
        }

        /// <summary>
        /// Unlike the stream and axis ids, the graph id is read from a "GraphId" child element
        /// rather than an "Id" attribute.
        /// </summary>
        public static IciMeasurementGraph ExtractMeasurementGraph(XElement xElement)
        {
            IciMeasurementGraph measurementGraph = new IciMeasurementGraph();
            XmlHelpers.ReadIntValue<XElement>((Action<int>)(value => measurementGraph.GraphId = value), xElement.Element((XName)"GraphId"));
            XmlHelpers.GetChildElements(xElement, "Stream", (string)null, (Action<IEnumerable<XElement>>)(elements => measurementGraph.Streams.AddRange(elements.Select<XElement, IciMeasurementGraphStream>(new Func<XElement, IciMeasurementGraphStream>(PadfxTranslator.ExtractMeasurementGraphStream)))));
            return measurementGraph;
        }

        /// <summary>
        /// Status is converted with Convert.ToInt32 and cast to GeneralStatus. "3" becomes the enum
        /// value 3 even if no member is defined for it. Non-numeric text makes Convert.ToInt32
        /// throw a FormatException.
        /// </summary>
        public static IciMeasurementResult ExtractStandardMeasurementResult(XElement xElement)
        {
            IciMeasurementResult measurementResult = new IciMeasurementResult();
            XmlHelpers.ReadIntValue<XAttribute>((Action<int>)(value => measurementResult.ResultId = value), xElement.Attribute((XName)"Id"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => measurementResult.Status = (GeneralStatus)Convert.ToInt32(value)), xElement.Element((XName)"Status"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => measurementResult.Value = value), xElement.Element((XName)"Value"));
            return measurementResult;
        }
        /// <summary>
        /// A limit keeps only its id and its Value text, with no parsing.
        /// </summary>
        public static IciMeasurementLimit ExtractMeasurementLimit(XElement xElement)
        {
            IciMeasurementLimit limit = new IciMeasurementLimit();
            XmlHelpers.ReadIntValue<XAttribute>((Action<int>)(value => limit.LimitId = value), xElement.Attribute((XName)"Id"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => limit.Value = value), xElement.Element((XName)"Value"));
            return limit;
        }

        /// <summary>
        /// ParameterId is set through the IciBaseParameter view of the object, and Value is set
        /// directly.
        /// </summary>
        public static IciBaseParameterWithGeneralValue ExtractMeasurementParameterWithGeneralValue(
          XElement xElement)
        {
            IciBaseParameterWithGeneralValue parameter = new IciBaseParameterWithGeneralValue();
            XmlHelpers.ReadIntValue<XAttribute>((Action<int>)(value => ((IciBaseParameter)parameter).ParameterId = value), xElement.Attribute((XName)"Id"));
            XmlHelpers.ReadTextValue<XElement>((Action<string>)(value => parameter.Value = value), xElement.Element((XName)"Value"));
            return parameter;
        }

        /// <summary>
        /// Takes the whole text content of the element as the value, with no conversion, so nested
        /// text is concatenated.
        /// </summary>
        public static IciBaseParameterWithGenericValue.GenericValue ExtractMeasurementParameterGenericValue(
          XElement xElement)
        {
            IciBaseParameterWithGenericValue.GenericValue genericValue = new IciBaseParameterWithGenericValue.GenericValue();
            XmlHelpers.ReadIntValue<XAttribute>((Action<int>)(value => genericValue.Id = value), xElement.Attribute((XName)"Id"));
            genericValue.Value = xElement.Value;
            return genericValue;
        }

        /// <summary>
        /// Builds a parameter whose values all come from its "GenericValue" children, each
        /// converted by ExtractMeasurementParameterGenericValue.
        /// </summary>
        public static IciBaseParameterWithGenericValue ExtractMeasurementParameterWithGenericValue(
          XElement xElement)
        {
            // Only the first GenericValue child is looked up here. Its Type attribute sets the
            // type for the whole parameter, and any Type on later children is ignored.
            XElement xElement1 = xElement.Element((XName)"GenericValue");
            IciBaseParameterWithGenericValue parameter = new IciBaseParameterWithGenericValue();
            // With no GenericValue child, a null attribute is passed on. Otherwise Enum.Parse
            // converts the name; it is case-sensitive, also accepts numeric text, and throws
            // ArgumentException for unknown names.
            XmlHelpers.ReadTextValue<XAttribute>((Action<string>)(value => parameter.Type = (IciBaseParameterWithGenericValue.GenericValueType)Enum.Parse(typeof(IciBaseParameterWithGenericValue.GenericValueType), value)), xElement1 != null ? xElement1.Attribute((XName)"Type") : null);
            XmlHelpers.GetChildElements(xElement, "GenericValue", (string)null, (Action<IEnumerable<XElement>>)(elements => parameter.Values.AddRange(elements.Select<XElement, IciBaseParameterWithGenericValue.GenericValue>(new Func<XElement, IciBaseParameterWithGenericValue.GenericValue>(PadfxTranslator.ExtractMeasurementParameterGenericValue)))));
            return parameter;
        }
    }
}
