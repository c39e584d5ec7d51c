using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;
using PadfxSchema = global::XmlHelpers.FormatTags;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    /// <summary>
    /// Class used to translate the autotest and the tests list to padfx        
    /// </summary>
    internal static partial class PadfxTranslator
    {
        /// <summary>
        /// Genearte the xml for a predefined inspection
        /// </summary>
        /// <param name="inspection">The predefined inspection</param>
        /// <returns>The generated xml</returns>
        public static async Task<XElement> GeneratePredefinedInspectionChildAsync(IciPredefinedInspection inspection)
        {
            XElement xml = await Task.Run(() =>
                new XElement(PadfxSchema.TestInspection.Self,
                    new XAttribute(PadfxSchema.TestInspection.ParentGuid, inspection.Parent?.Guid ?? ""),
                    new XAttribute(PadfxSchema.TestInspection.Guid, inspection.Guid ?? ""),
                    new XElement(PadfxSchema.TestInspection.Name, inspection.InspectionId),
                    !string.IsNullOrEmpty(inspection.BaseGuid) ? new XElement(PadfxSchema.TestInspection.BaseGuid, inspection.BaseGuid) : null,
                    inspection.TestDateTime != null ? new XElement(PadfxSchema.TestInspection.TestDateTime, inspection.TestDateTime.Value.ToString(CultureInfo.InvariantCulture.DateTimeFormat)) : null,
                    new XElement(PadfxSchema.TestInspection.Status, (int)inspection.Status),
                    !string.IsNullOrEmpty(inspection.Comment) ? new XElement(PadfxSchema.TestInspection.Comment, inspection.Comment) : null,
                    (inspection.Children != null && inspection.Children.Count > 0) ? new XElement(PadfxSchema.TestInspection.Tests,
                        GetFlatInspections(inspection.Children).Select(x => GeneratePredefinedInspectionChild(x))
                        ) : null));
            return xml;
        }

        /// <summary>
        /// Create the xml for a custom inspection
        /// </summary>
        /// <param name="inspection">The custom inspection test</param>
        /// <returns>The generated xml</returns>
        public static XElement GenerateCustomInspection(IciCustomInspection inspection)
        {
            return new XElement(PadfxSchema.TestCustomInspection.Self,
                new XAttribute(PadfxSchema.TestCustomInspection.Guid, inspection.Guid ?? ""),
                new XElement(PadfxSchema.TestCustomInspection.Name, inspection.Name),
                new XElement(PadfxSchema.TestCustomInspection.Scope, inspection.Scope),
                !string.IsNullOrEmpty(inspection.BaseGuid) ? new XElement(PadfxSchema.TestCustomInspection.BaseGuid, inspection.BaseGuid) : null,
                !string.IsNullOrEmpty(inspection.InstrumentGuid) ? new XElement(PadfxSchema.TestCustomInspection.InstrumentGuid, inspection.InstrumentGuid) : null,
                !string.IsNullOrEmpty(inspection.UserGuid) ? new XElement(PadfxSchema.TestCustomInspection.UserGuid, inspection.UserGuid) : null,
                inspection.TestDateTime != null ? new XElement(PadfxSchema.TestCustomInspection.TestDateTime, inspection.TestDateTime.Value.ToString(CultureInfo.InvariantCulture.DateTimeFormat)) : null,
                new XElement(PadfxSchema.TestCustomInspection.Status, (int)inspection.Status),
                !string.IsNullOrEmpty(inspection.Comment) ? new XElement(PadfxSchema.TestCustomInspection.Comment, inspection.Comment) : null,
                new XElement(PadfxSchema.TestCustomInspection.Tests, GetFlatInspections(inspection.Children).Select(x => GenerateCustomInspectionChild(x)))
                );
        }

        /// <summary>
        /// Create the xml for a custom inspection
        /// </summary>
        /// <param name="inspection">The custom inspection test</param>
        /// <returns>The generated xml</returns>
        public static async Task<XElement> GenerateCustomInspectionAsync(IciCustomInspection inspection)
        {
            return await Task.Run(() => GenerateCustomInspection(inspection));
        }

        /// <summary>
        /// Generate the xml for a custom inspection child
        /// </summary>
        /// <param name="inspection">The custom inspection child test</param>
        /// <returns>The generated xml</returns>
        public static XElement GenerateCustomInspectionChild(IciCustomInspection inspection)
        {
            var measurementInfo = DataDisplayInfos.MeasurementInspectionDataTypeInfoList.FirstOrDefault(x => x.Id == inspection.DataType);
            var predefinedValue = measurementInfo.PredefinedValueInfoList.FirstOrDefault(x => x.EnumValue == (int)inspection.Status) ?? measurementInfo.PredefinedValueInfoList.FirstOrDefault(x => x.Id == PadfxSchema.TestCustomInspection.PredefinedValueInfoDefaultIndex);

            return new XElement(PadfxSchema.TestCustomInspection.Self,
            new XAttribute(PadfxSchema.TestCustomInspection.Guid, inspection.Guid ?? ""),
            new XElement(PadfxSchema.TestCustomInspection.ParentGuid, inspection.Parent?.Guid ?? PadfxSchema.TestCustomInspection.GuidDefaultValue),
            new XElement(PadfxSchema.TestCustomInspection.Name, inspection.Name),
            new XElement(PadfxSchema.TestCustomInspection.DataType, inspection.DataType),
            new XElement(PadfxSchema.TestCustomInspection.ValueList, predefinedValue.Id)
            );
        }

        /// <summary>
        /// Generate the xml for a custom inspection child
        /// </summary>
        /// <param name="inspection">The custom inspection child test</param>
        /// <returns>The generated xml</returns>
        public static async Task<XElement> GenerateCustomInspectionChildAsync(IciCustomInspection inspection)
        {
            return await Task.Run(() => GenerateCustomInspectionChild(inspection));
        }

        /// <summary>
        /// Generate the xml for a single test
        /// </summary>
        /// <param name="singleTest">The single test</param>
        /// <param name="skipConfigurator">Bool for skip the configurator</param>
        /// <returns>The generated xml</returns>
        public static XElement GenerateSingleTest(IciSingleTest singleTest, bool skipConfigurator = false)
        {
            return GenerateMeasurement(singleTest.Measurement, skipConfigurator);
        }

        /// <summary>
        /// Generate the xml of the autotest command parameter
        /// </summary>
        /// <param name="parameter">The autotest command</param>
        /// <returns>The generated xml</returns>
        public static XElement GenerateAutotestCommandParameter(IciAutoSequenceCommandParameter parameter)
        {
            return new XElement(PadfxSchema.AutoTest.CommandParameter.Self,
            new XAttribute(PadfxSchema.AutoTest.CommandParameter.Id, parameter.Id),
            !string.IsNullOrEmpty(parameter.Value) ? new XElement(PadfxSchema.AutoTest.CommandParameter.Value, parameter.Value) : null,
            parameter.OnTheFly != null ? new XElement(PadfxSchema.AutoTest.CommandParameter.OnTheFly, parameter.OnTheFly) : null
            );
        }

        /// <summary>
        /// Generate the xml of a tests autotest command
        /// </summary>
        /// <param name="command">The autotest command</param>
        /// <returns>The generated xml</returns>
        public static XElement GenerateMeasurementAutoSequenceCommand(IciMeasurementAutoSequenceCommand command)
        {
            return new XElement(PadfxSchema.AutoTest.Command.Self,
            new XAttribute(PadfxSchema.AutoTest.Command.Type, PadfxSchema.AutoTest.Command.TestType),
            new XElement(PadfxSchema.AutoTest.Command.Index, command.Index),
            new XElement(PadfxSchema.AutoTest.Command.Tests, command.Tests.Select(test => GenerateTest(test, true)).Where(value => value != null))
            );
        }

        /// <summary>
        /// Generate the xml of a tests autotest command
        /// </summary>
        /// <param name="command">The autotest command</param>
        /// <returns>The generated xml</returns>
        public static async Task<XElement> GenerateMeasurementAutoSequenceCommandAsync(IciMeasurementAutoSequenceCommand command)
        {
            return await Task.Run(() => GenerateMeasurementAutoSequenceCommand(command));
        }

        /// <summary>
        /// Generate the xml of a autotest standard command
        /// </summary>
        /// <param name="command">The autotest command</param>
        /// <returns>The generated xml</returns>
        public static XElement GenerateStandardAutoSequenceCommand(IciStandardAutoSequenceCommand command)
        {
            XElement xml = new XElement(PadfxSchema.AutoTest.Command.Self,
                new XAttribute(PadfxSchema.AutoTest.Command.Type,
                    string.IsNullOrEmpty(command.Type) ? PadfxSchema.AutoTest.Command.DefaultType : command.Type),
                new XElement(PadfxSchema.AutoTest.Command.Index, command.Index),
                new XElement(PadfxSchema.AutoTest.Command.Id, command.Id),
                new XElement(PadfxSchema.AutoTest.Command.Parameters, command.Parameters.Select(parameter => GenerateAutotestCommandParameter(parameter)))
            );

            return xml;
        }

        /// <summary>
        /// Generate the xml for a autotest command
        /// </summary>
        /// <param name="command">The autotest command</param>
        /// <returns>The generated xml</returns>
        public static XElement GenerateAutotestCommand(IciAutoSequenceCommand command)
        {
            if (command is IciMeasurementAutoSequenceCommand)
                return GenerateMeasurementAutoSequenceCommand((IciMeasurementAutoSequenceCommand)command);

            if (command is IciStandardAutoSequenceCommand)
                return GenerateStandardAutoSequenceCommand((IciStandardAutoSequenceCommand)command);

            return null;
        }

        /// <summary>
        /// Generate the xml for a autotest command
        /// </summary>
        /// <param name="command">The autotest command</param>
        /// <returns>The generated xml</returns>
        public static async Task<XElement> GenerateAutotestCommandAsync(IciAutoSequenceCommand command)
        {
            return await Task.Run(() => GenerateAutotestCommand(command));
        }
    }
}
