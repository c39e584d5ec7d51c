/*
 * Turns auto-sequence steps, custom inspections and structure objects into LINQ to XML elements
 * for the Padfx format. Child elements come from async generators that Task.WhenAll runs together,
 * and its results keep the source order. Optional parts are passed as null, which XElement skips,
 * so they leave no empty tag. A top-level inspection first flattens its child tree with
 * GetFlatInspections, and each child then looks up its data type to choose the data format it
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Commands;
using Ion.Sdk.Ici.Data.Documents;
using Ion.Sdk.Ici.Data.Groups;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Reports.Data;
using Ion.Sdk.Ici.Data.ResourceGroups;
using Ion.Sdk.Ici.Data.ResourceReferences;
using Ion.Sdk.Ici.Data.ResourceReferences.Commands;
using Ion.Sdk.Ici.Data.Results;
using Ion.Sdk.Ici.Data.Standards;
using Ion.Sdk.Ici.Data.Standards.CommandParameters;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Subs;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ici.Data.Tolerances;
using TestStatus = Ion.Sdk.Ici.Data.Tests.TestStatus;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        /// <summary>
        /// Writes one step as index, count, an optional parameter block and a child-steps block
        /// holding one element per command, in command order.
        /// </summary>
        private static async Task<XElement> GenerateUPactStepAsync(IciAutoSequenceStep step)
        {
            // The parameters element appears only when the step has properties, but the
            // child-steps element is always written, even when it has no commands.
            return new XElement(PadfxFormatConstants.Autotest_Step,
                                     new XElement(PadfxFormatConstants.Autotest_Index, step.Index),
                                     new XElement(PadfxFormatConstants.Autotest_Count, step.Count),
                                     step.Properties.Count > 0 ? new XElement(PadfxFormatConstants.Autotest_ChildParameters, step.Properties.Select(GenerateAutotestProperty)) : null,
                                     new XElement(PadfxFormatConstants.Autotest_ChildSteps, await Task.WhenAll(step.Commands.Select(GenerateAutotestCommandAsync))));
        }

        /// <summary>
        /// Writes a top-level custom inspection. The guid attribute falls back to an empty string,
        /// and the base test, instrument, user, date and comment elements are left out when their
        /// value is null or empty.
        /// </summary>
        private static async Task<XElement> GenerateCustomInspectionAsync(IciCustomInspection inspection)
        {
            // The status is written as its integer value. The date uses a fixed pattern, so for
            // example 5 March 2024 at 14:07:09 is written as "2024-03-05 14:07:09".
            return new XElement(PadfxFormatConstants.CustomInspection_Element,
                                     new XAttribute(PadfxFormatConstants.CustomTest_GuidAttb, inspection.Guid ?? string.Empty),
                                     new XElement(PadfxFormatConstants.CustomTest_Name, inspection.Name),
                                     new XElement(PadfxFormatConstants.CustomTest_Scope, inspection.Scope),
                                     !string.IsNullOrEmpty(inspection.BaseGuid) ? new XElement(PadfxFormatConstants.CustomInspection_BaseTest, inspection.BaseGuid) : null,
                                     !string.IsNullOrEmpty(inspection.InstrumentGuid) ? new XElement(PadfxFormatConstants.InstrumentTest_InstrumentGuidElement, inspection.InstrumentGuid) : null,
                                     !string.IsNullOrEmpty(inspection.UserGuid) ? new XElement(PadfxFormatConstants.CustomInspection_UserGuid, inspection.UserGuid) : null,
                                     inspection.TestDateTime.HasValue ? new XElement(PadfxFormatConstants.CustomInspection_TestDateTime, inspection.TestDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss")) : null,
                                     new XElement(PadfxFormatConstants.CustomInspection_Status, (int)inspection.Status),
                                     !string.IsNullOrEmpty(inspection.Comment) ? new XElement(PadfxFormatConstants.CustomInspection_Comment, inspection.Comment) : null,
                                     new XElement(PadfxFormatConstants.CustomInspection_Children, await Task.WhenAll(GetFlatInspections(inspection.Children).Select(GenerateCustomInspectionChildAsync))));
        }

        /// <summary>
        /// Writes a child inspection with its parent reference, name, data type and the id of a
        /// predefined value chosen from the child's status.
        /// </summary>
        private static async Task<XElement> GenerateCustomInspectionChildAsync(IciCustomInspection inspection)
        {
            // The awaited lookup must finish before the list of predefined values for the
            // inspection's data type can be read.
            var targetMeasurementInspectionDataTypeInfo = await Ion.Sdk.Ddr.DataDisplayInfosAsync.GetMeasurementInspectionDataTypeById(inspection.DataType);
            var predefinedValues = (await targetMeasurementInspectionDataTypeInfo.GetPredefinedValueInfoListAsync()).ToList();
            // Takes the first predefined value whose EnumValue equals the status integer. If none
            // matches, it takes the one whose EnumValue is 5; for example, status 2 with values
            // {1, 5} gives the entry for 5.
            var numerical = predefinedValues.FirstOrDefault(i => i.EnumValue == (int)inspection.Status) ?? predefinedValues.FirstOrDefault(i => i.EnumValue == 5);

            // A child with no parent writes the literal text "EMPTY_GUID" in place of a parent
            // guid.
            return new XElement(PadfxFormatConstants.CustomInspection_Element,
                         new XAttribute(PadfxFormatConstants.CustomInspection_GuidAttb, inspection.Guid ?? string.Empty),
                         new XElement(PadfxFormatConstants.CustomInspection_Parent, inspection.Parent?.Guid ?? "EMPTY_GUID"),
                         new XElement(PadfxFormatConstants.CustomInspection_Name, inspection.Name),
                         new XElement(PadfxFormatConstants.CustomInspection_DataType, inspection.DataType),
                         new XElement(PadfxFormatConstants.CustomInspection_DataFormat, numerical.Id));
        }

        /// <summary>
        /// Generates the structure object child asynchronous.
        /// </summary>
        /// <param name="structureObjects">The structure objects.</param>
        private static async Task<XElement> GenerateStructureObjectChildAsync(IEnumerable<IciStructureObject> structureObjects)
        {
            // Each structure object's items are generated at the same time, then wrapped in one
            // list element in input order; an empty sequence gives an empty list element.
            return new XElement(PadfxFormatConstants.StructureObject_StructureObjectListElement,
                                         await Task.WhenAll(from structureObject in structureObjects
                                                            select GenerateStructureItemsAsync(structureObject)));
        }
    }
}
