/*
 * Turns XML elements into auto-sequence objects: steps with their commands and properties, whole
 * sequences with header, footer and steps, single tests, and predefined or custom inspections.
 * Element and attribute names come from ResourceTextDecoder.DecodeText. Small values are read
 * through XmlHelpers callbacks that set properties on a fresh object. ExtractAutoSequence calls
 * ExtractAutotestStep for each step element, and each Async variant runs its synchronous
 * counterpart via Task.Factory.StartNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Configurator;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Logging;

namespace Ion.Sdk.Ici.Communication.Padfx;

internal static partial class PadfxTranslator
{
    public static IciAutoSequenceStep ExtractAutotestStep(XElement xElement, IciConfigurator configurator = null)
    {
        var autotestStep = new IciAutoSequenceStep();

        // The callback gets the matched child elements; each is converted by
        // ExtractAutotestCommand, and null results are dropped before they reach Commands.
        XmlHelpers.GetChildElements(xElement, ResourceTextDecoder.DecodeText("", 60651), ResourceTextDecoder.DecodeText("", 58706),
            _ => autotestStep.Commands.AddRange(
                _.Select(ExtractAutotestCommand).Where(value => value != null)));

        // Count and Index keep their defaults when the matching child element is absent.
        XmlHelpers.ReadIntValue(value => autotestStep.Count = value, xElement.Element(ResourceTextDecoder.DecodeText("", 62589)));
        XmlHelpers.ReadIntValue(value => autotestStep.Index = value, xElement.Element(ResourceTextDecoder.DecodeText("", 58469)));

        XmlHelpers.GetChildElements(xElement, ResourceTextDecoder.DecodeText("", 57609), ResourceTextDecoder.DecodeText("", 60065),
            _ => autotestStep.Properties.AddRange(
                _.Select(ExtractAutotestProperty).Where(value => value != null)));

        return autotestStep;
    }

    public static async Task<IciAutoSequenceStep> ExtractAutotestStepAsync(XElement xElement,
        IciConfigurator configurator = null)
    {
        // StartNew queues the whole synchronous parse as one task, so the caller can await it
        // without blocking on the XML work.
        return await Task.Factory.StartNew(() => ExtractAutotestStep(xElement, configurator));
    }

    public static IciAutoSequence ExtractAutoSequence(XElement xElement)
    {
        var autosequence = new IciAutoSequence();

        XmlHelpers.ReadTextValue(value => autosequence.Guid = value,
            xElement.Attribute(ResourceTextDecoder.DecodeText("", 61445)));
        XmlHelpers.ReadTextValue(value => autosequence.BaseGuid = value,
            xElement.Element(ResourceTextDecoder.DecodeText("", 62113)));
        XmlHelpers.ReadTextValue(value => autosequence.InstrumentGuid = value,
            xElement.Element(ResourceTextDecoder.DecodeText("", 61535)));
        XmlHelpers.ReadTextValue(value => autosequence.Comment = value,
            xElement.Element(ResourceTextDecoder.DecodeText("", 63218)));
        // The status text is converted with Convert.ToInt32, so non-numeric text throws here,
        // unlike the TryParse checks in the inspection readers.
        XmlHelpers.ReadTextValue(value => autosequence.Status = (GeneralStatus)Convert.ToInt32(value),
            xElement.Element(ResourceTextDecoder.DecodeText("", 58718)));
        XmlHelpers.ReadTextValue(value => autosequence.Date = value,
            xElement.Element(ResourceTextDecoder.DecodeText("", 60248)));

        // Header is filled only when its element exists; the configurator loop below reads
        // autosequence.Header.
        var headerElement = xElement.Element(ResourceTextDecoder.DecodeText("", 60354));
        if (headerElement != null)
        {
            autosequence.Header = ExtractAutotestHeader(headerElement);
        }

        var footerElement = xElement.Element(ResourceTextDecoder.DecodeText("", 62386));
        if (footerElement != null)
        {
            autosequence.Footer = ExtractAutotestFooter(footerElement);
        }

        // Steps from this container are appended first and those from the next container after
        // them, so Steps holds both groups in that order. No null filter is needed because
        // ExtractAutotestStep always returns a new object.
        XmlHelpers.GetChildElements(xElement, ResourceTextDecoder.DecodeText("", 60248), ResourceTextDecoder.DecodeText("", 60754),
                existingManualSteps =>
                    autosequence.Steps.AddRange(
                        existingManualSteps.Select(step => ExtractAutotestStep(step))));

        XmlHelpers.GetChildElements(xElement, ResourceTextDecoder.DecodeText("", 61901), ResourceTextDecoder.DecodeText("", 57596),
            existingAutoSteps =>
                autosequence.Steps.AddRange(
                    existingAutoSteps.Select(step => ExtractAutotestStep(step))));

        // Measurements whose MeasurementId needs a configurator, as
        // ConfiguratorUtils.Measurement_RequiresConfigurator decides, share the header's
        // Configurator instance.
        foreach (var measurement in autosequence.AllMeasurements.Where(ct => ConfiguratorUtils.Measurement_RequiresConfigurator(ct.MeasurementId)))
        {
            measurement.Configurator = autosequence.Header.Configurator;
        }

        return autosequence;
    }

    public static async Task<IciAutoSequence> ExtractAutoSequenceAsync(XElement xElement)
    {
        return await Task.Factory.StartNew(() => ExtractAutoSequence(xElement));
    }

    public static IciSingleTest ExtractSingleTest(XElement xElement)
    {
        var measurement = ExtractMeasurement(xElement);
        // The single test wraps exactly one measurement parsed from the same element.
        var singleTest = new IciSingleTest(measurement);

        return singleTest;
    }

    public static IciPredefinedInspection ExtractPredefinedInspectionChild(XElement xElement)
    {
        var inspection = new IciPredefinedInspection();

        // InspectionId comes from an attribute and is the key used below to find the inspection's
        // display info.
        XmlHelpers.ReadIntValue(value => inspection.InspectionId = value,
            xElement.Attribute(ResourceTextDecoder.DecodeText("", 57657)));

        // value can be in a child element or in the node itself
        var valueElement = xElement.Element(ResourceTextDecoder.DecodeText("", 58231));
        if (valueElement == null)
        {
            // With no value child, XElement.Value is read from the node itself, which joins all of
            // its descendant text.
            valueElement = xElement;
        }

        // Non-integer text returns early, with only InspectionId set and Status left at its
        // default.
        if (!int.TryParse(valueElement.Value, out var valueId))
        {
            return inspection;
        }

        // This is a two-step lookup. With InspectionId 3 and value 7, the inspection info with Id
        // 3 is found first, then its predefined value with Id 7, and that value's EnumValue
        // becomes Status. A miss at either step leaves Status unchanged.
        var inspectionInfo = DataDisplayInfos.MeasurementInspectionInfoList.FirstOrDefault(item =>
            inspection.InspectionId == item.Id);
        var statusInfo = inspectionInfo?.DataTypeInfo.PredefinedValueInfoList.FirstOrDefault(item =>
            ((IIdentifiableObject)item).Id == valueId);
        if (statusInfo != null)
        {
            inspection.Status = (GeneralStatus)statusInfo.EnumValue;
        }

        return inspection;
    }

    public static async Task<IciPredefinedInspection> ExtractPredefinedInspectionChildAsync(XElement xElement)
    {
        return await Task.Factory.StartNew(() => ExtractPredefinedInspectionChild(xElement));
    }

    public static (IciCustomInspection, string) ExtractCustomInspectionChild(XElement xElement)
    {
        var inspection = new IciCustomInspection();

        // The parent GUID is not stored on the inspection; it is returned beside it and stays null
        // when its element is missing.
        string parentGuid = null;
        XmlHelpers.ReadTextValue(value => parentGuid = value, xElement.Element(ResourceTextDecoder.DecodeText("", 59920)));
        XmlHelpers.ReadTextValue(value => inspection.Name = value, xElement.Element(ResourceTextDecoder.DecodeText("", 57549)));
        XmlHelpers.ReadTextValue(value => inspection.Guid = value, xElement.Attribute(ResourceTextDecoder.DecodeText("", 60076)));
        XmlHelpers.ReadIntValue(value => inspection.DataType = value, xElement.Element(ResourceTextDecoder.DecodeText("", 62610)));

        // value can be in a child element or in the node itself
        var valueElement = xElement.Element(ResourceTextDecoder.DecodeText("", 63400));
        if (valueElement == null)
        {
            valueElement = xElement;
        }

        // As with predefined inspections, a non-integer value returns the inspection with only
        // name, GUID and data type filled.
        if (!int.TryParse(valueElement.Value, out var valueId))
        {
            return (inspection, parentGuid);
        }

        // Unlike ExtractPredefinedInspectionChild, the value Id is matched against one shared list
        // of predefined values, whatever the inspection or its DataType.
        var statusInfo = DataDisplayInfos.MeasurementInspectionDataTypePredefinedValueInfoList.FirstOrDefault(ct =>
            ct.Id == valueId);
        if (statusInfo != null)
        {
            inspection.Status = (GeneralStatus)statusInfo.EnumValue;
        }

        return (inspection, parentGuid);
    }
}
