/*
 * Converts ICI structure objects and tests into PADFX XML elements. GenerateStructureObjectAsync
 * builds a structure object element and fills its Tests child by running GenerateTestAsync on each
 * test concurrently. GenerateTestAsync picks a generator based on the test's runtime type.
 * GeneratePredefinedInspectionAsync looks up display metadata asynchronously to resolve which
 * predefined value id to write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Schema;
using System.Xml.Linq;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Logging;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        public static async Task<XElement> GeneratePredefinedInspectionAsync(IciPredefinedInspection inspection)
        {
            // Each lookup runs only if the previous one returned a result, so a missing inspection
            // or data type ends in an empty list rather than an exception.
            var measurementInspectionInfo = await DataDisplayInfosAsync.GetMeasurementInspectionById(inspection.InspectionId);
            var measurementInspectionDataTypeInfo = measurementInspectionInfo != null ? await measurementInspectionInfo.GetDataTypeInfoAsync() : null;
            var measurementInspectionDataTypePredefinedValueInfoArray = measurementInspectionDataTypeInfo != null ? (await measurementInspectionDataTypeInfo.GetPredefinedValueInfoListAsync()).ToList() : new List<IMeasurementInspectionDataTypePredefinedValueInfo>();

            // Prefers the value whose EnumValue equals the inspection Status and otherwise falls
            // back to EnumValue 0. For example, Status 3 with only values 0 and 1 defined resolves
            // to the value 0 entry.
            var defaultMeasurementInspectionDataTypePredefinedValueInfo = measurementInspectionDataTypePredefinedValueInfoArray.FirstOrDefault(v => v.EnumValue == inspection.Status)
                ?? measurementInspectionDataTypePredefinedValueInfoArray.FirstOrDefault(v => v.EnumValue == 0);

            // When no matching or fallback value exists, PredefinedValueId is written as 0.
            return (new XElement(PadfxTags.CustomInspection,
                new XAttribute(PadfxTags.InspectionId, inspection.InspectionId),
                new XElement(PadfxTags.PredefinedValueId, defaultMeasurementInspectionDataTypePredefinedValueInfo != null ? defaultMeasurementInspectionDataTypePredefinedValueInfo.Id : 0)));
        }

        public static async Task<XElement> GenerateStructureObjectAsync(IciStructureObject structureObject)
        {
            // XElement ignores null content, so Attachments and Comment are left out when empty.
            // Task.WhenAll keeps results in test order. A null Guid becomes an empty attribute,
            // and a missing parent is written as PadfxValues.EmptyGuid.
            return (new XElement(PadfxTags.StructureObject,
                new XAttribute(PadfxTags.Guid, structureObject.Guid ?? ""),
                new XElement(PadfxTags.StructureObjectId, structureObject.StructureObjectId),
                new XElement(PadfxTags.Name, structureObject.Name),
                new XElement(PadfxTags.ParentGuid, structureObject.Parent?.Guid ?? PadfxValues.EmptyGuid),
                new XElement(PadfxTags.StructureObjectParameters, structureObject.Parameters.Select(PadfxTranslator.GenerateStructureObjectParameter).Where(value => value != null)),
                new XElement(PadfxTags.Tests, (await Task.WhenAll(structureObject.Tests.Select(test => PadfxTranslator.GenerateTestAsync(test)))).Where(value => value != null)),
                structureObject.Resources.Any() ? new XElement(PadfxTags.Attachments, structureObject.Resources.Select(GenerateAttachment)) : null,
                !String.IsNullOrEmpty(structureObject.Comment) ? new XElement(PadfxTags.Comment, structureObject.Comment) : null));
        }

        /// <summary>
        /// An unrecognized test type yields null, which GenerateStructureObjectAsync filters out.
        /// skipConfigurator is only passed on for single tests.
        /// </summary>
        public static async Task<XElement> GenerateTestAsync(IciTest test, bool skipConfigurator = false)
        {
            if (test is IciAutoSequence autoSequence)
                return (await PadfxTranslator.GenerateAutoSequenceAsync(autoSequence));

            if (test is IciSingleTest singleTest)
                return (PadfxTranslator.GenerateSingleTest(singleTest, skipConfigurator));

            if (test is IciPredefinedInspection predefinedInspection)
                return (await PadfxTranslator.GeneratePredefinedInspectionAsync(predefinedInspection));

            if (test is IciCustomInspection customInspection)
                return (await PadfxTranslator.GenerateCustomInspectionAsync(customInspection));

            return null;
        }
    }
}
