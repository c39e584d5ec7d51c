/*
 * Builds the LINQ to XML tree for a project export, with every element and attribute name obtained
 * from ResourceTextDecoder lookups. Generate assembles the root element, and its data section
 * flattens the project's structure objects and generates each one concurrently through
 * Task.WhenAll. Predefined inspections and measurement AutoSequence commands are built the same
 * way from their children and tests. Optional values become null content, which XElement silently
 * skips, so absent fields produce no element rather than an empty one.
 */
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    /// <summary>
    /// Padfx translator.
    /// </summary>
    internal static partial class PadfxTranslator
    {
        #region Methods

        #region internal
        /// <summary>
        /// Generate Padfx XElement.
        /// </summary>
        /// <param name="project">Project instance.</param>
        /// <returns>Padfx XElement.</returns>
        internal static async Task<XElement> Generate(IciProject project)
        {
            // C# evaluates arguments left to right, so GenerateHeader and GenerateMetadata run
            // before the data section is awaited, and the instrument, user and log sections are
            // built only after it completes. The argument order is also the child order in the
            // output.
            return new XElement(
                ResourceTextDecoder.DecodeText("", 57463),
                new XAttribute(ResourceTextDecoder.DecodeText("", 62261), ""),
                GenerateHeader(project),
                GenerateMetadata(project),
                await GenerateDataAsync(
                    GetFlatStructureObjects(project)),
                GenerateInstruments(project.Instruments),
                GenerateUsers(project),
                GenerateLog(project));
        }
        #endregion

        #region private
        /// <summary>
        /// Generate data. Includes calibration, inspection, and AutoSequence data.
        /// </summary>
        /// <param name="structureObjects">Structure objects to be included in Padfx.</param>
        /// <returns>Data xml element.</returns>
        private static async Task<XElement> GenerateDataAsync(IEnumerable<IciStructureObject> structureObjects)
        {
            // The decoded string converts implicitly to an XName, which splits it into namespace
            // and local name.
            XName tasksXMLName = ResourceTextDecoder.DecodeText("", 61488);

            // Task.WhenAll returns results in input order, so child elements follow the flattened
            // structure object order even though they are generated concurrently. An empty
            // sequence yields an element with no children.
            return new XElement(
                tasksXMLName,
                await Task.WhenAll(structureObjects.Select(each => GenerateStructureObjectAsync(each))));
        }

        /// <summary>
        /// Generate XElement for an <seealso cref="IciPredefinedInspection"/>.
        /// </summary>
        /// <param name="inspection">Inspection to generate.</param>
        /// <returns>XElement representation of the IciPredefinedInspection.</returns>
        [SuppressMessage("Style", "IDE0037:Use inferred member name", Justification = "Simplify XML serialization construction.")]
        private static async Task<XElement> GeneratePredefinedInspectionAsync(IciPredefinedInspection inspection)
        {
            // Guid falls back to an empty string because an XAttribute cannot take a null value.
            // Status is cast to int, so the enum is written as its number. TestDateTime is
            // formatted with a decoded format string. The children container is always emitted,
            // even when the flattened child list is empty.
            return new XElement(
                ResourceTextDecoder.DecodeText("", 58149),
                new XAttribute(ResourceTextDecoder.DecodeText("", 60642),
                inspection.Guid ?? string.Empty),
                new XElement(ResourceTextDecoder.DecodeText("", 62898), inspection.InspectionId),
                string.IsNullOrEmpty(inspection.BaseGuid) ? null : new XElement(ResourceTextDecoder.DecodeText("", 62901), inspection.BaseGuid),
                string.IsNullOrEmpty(inspection.InstrumentGuid) ? null : new XElement(ResourceTextDecoder.DecodeText("", 61559), inspection.InstrumentGuid),
                string.IsNullOrEmpty(inspection.UserGuid) ? null : new XElement(ResourceTextDecoder.DecodeText("", 63091), inspection.UserGuid),
                inspection.TestDateTime.HasValue ? new XElement(ResourceTextDecoder.DecodeText("", 59350), inspection.TestDateTime.Value.ToString(ResourceTextDecoder.DecodeText("", 58636))) : null,
                new XElement(ResourceTextDecoder.DecodeText("", 61268), (int)inspection.Status),
                string.IsNullOrEmpty(inspection.Comment) ? null : new XElement(ResourceTextDecoder.DecodeText("", 62658), inspection.Comment),
                new XElement(
                    ResourceTextDecoder.DecodeText("", 60746),
                    await Task.WhenAll(GetFlatInspections(inspection.Children).Select(each => GeneratePredefinedInspectionChildAsync(each)))));
        }

        /// <summary>
        /// Generate an XElement for an <seealso cref="IciMeasurementAutoSequenceCommand"/>.
        /// </summary>
        /// <param name="command">Measurement AutoSequence command to generate XElement for.</param>
        /// <returns>XElement representation of an IciMeasurementAutoSequenceCommand.</returns>
        private static async Task<XElement> GenerateMeasurementAutoSequenceCommandAsync(IciMeasurementAutoSequenceCommand command)
        {
            // Each test is generated with true as its second argument. Null results are filtered
            // out, so a test that produces no element is dropped without leaving a gap, and the
            // remaining tests keep their original order.
            return new XElement(
                ResourceTextDecoder.DecodeText("", 62046),
                new XAttribute(ResourceTextDecoder.DecodeText("", 61093), ResourceTextDecoder.DecodeText("", 58711)),
                new XElement(ResourceTextDecoder.DecodeText("", 60770), command.Index),
                new XElement(ResourceTextDecoder.DecodeText("", 61255), (await Task.WhenAll(command.Tests.Select(test => GenerateTestAsync(test, true)))).Where(value => value != null)));
        }
        #endregion
        #endregion
    }
}
