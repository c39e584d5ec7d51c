/*
 * Turns parsed XML elements into ICI data objects: tests, predefined inspections and structure
 * objects. Test elements are routed by element name to a matching extractor. Each structure object
 * is read into a pair of the object and its parent guid. Once every pair for a database is
 * collected, a second pass links each object to its parent or places it at the project's top
 * level. Collecting first means a parent found later in the XML can still be matched.
 */
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Ion.Sdk.Ici.Communication.Padfx
{
  internal static partial class PadfxTranslator
  {
    /// <summary>
    /// Returns null when the element name matches none of the three known kinds, so callers must
    /// handle a null result.
    /// </summary>
    private static async Task<IciTest> ExtractLowestLevelTestAsync(XElement xElement)
    {
      if (xElement.Name == _GENERIC_TEST)
      {
        var singleTest = ExtractSingleTest(xElement);
        return singleTest;
      }
      if (xElement.Name == _PREDEFINED_INSPECTION)
      {
        var inspection = await ExtractPredefinedInspectionAsync(xElement);
        return inspection;
      }
      if (xElement.Name == _CUSTOM_INSPECTION)
        return ExtractCustomInspection(xElement);

      return null;
    }

    private static async Task<IciPredefinedInspection> ExtractPredefinedInspectionAsync(XElement xElement)
    {
      var context = new InspectionContext();
      context.inspection = new IciPredefinedInspection();

      XmlHelpers.ReadIntValue(context.SetInspectionId, xElement.Attribute(_ID));

      // The value can be a child element or, if that child is absent, the element's own text.
      var valueElement = xElement.Element(_VALUE) ?? xElement;
      if (int.TryParse(valueElement.Value, out context.valueId))
      {
        // Status is assigned only when the value parses as an int and both a matching inspection
        // info and a matching predefined value exist; otherwise it is left unassigned.
        var measurementInspectionInfo = Ddr.DataDisplayInfos.MeasurementInspectionInfoList.FirstOrDefault(context.MatchesInspection);
        if (measurementInspectionInfo != null)
        {
          var measurementInspectionDataTypeInfo = await measurementInspectionInfo.GetDataTypeInfoAsync();
          var predefinedValueInfos = await measurementInspectionDataTypeInfo.GetPredefinedValueInfoListAsync();
          var predefinedValueInfo = predefinedValueInfos.FirstOrDefault(context.MatchesValue);
          if (predefinedValueInfo != null)
            context.inspection.Status = (Ddr.GeneralStatus)predefinedValueInfo.EnumValue;
        }
      }

      return context.inspection;
    }

    private static async Task<Tuple<IciStructureObject, string>> ExtractStructureObjectInfoAsync(XElement xElement)
    {
      var context = new StructureObjectBuilder();
      context.structureObject = new IciStructureObject();

      XmlHelpers.ReadTextValue(context.SetGuid, xElement.Attribute(_GUID));
      XmlHelpers.ReadIntValue(context.SetStructureObjectId, xElement.Element(_STRUCTURE_OBJECT_ID));

      // Starts as null so that, without a container reference, the pair carries null and the link
      // pass treats the object as top level.
      context.parentGuid = null;
      XmlHelpers.ReadTextValue(context.SetParentGuid, xElement.Element(_CONTAINER_REFERENCE));

      XmlHelpers.GetChildElements(xElement, _PARAMETERS, _PARAMETER, context.AddParameters);
      // Only the four listed reference kinds under the tests element are loaded; any other child
      // is skipped.
      await XmlHelpers.FilterChildElementsAsync(xElement, _TESTS, new[] { _AUTOSEQUENCE_REFERENCE, _TEST_REFERENCE, _PREDEFINED_INSPECTION_REFERENCE, _CUSTOM_INSPECTION_REFERENCE }, context.LoadTestsAsync);

      XmlHelpers.ReadTextValue(context.SetName, xElement.Element(_NAME));
      XmlHelpers.GetChildElements(xElement, _RESOURCES, _RESOURCE, context.AddResources);
      XmlHelpers.ReadTextValue(context.SetComment, xElement.Element(_COMMENT));

      return Tuple.Create(context.structureObject, context.parentGuid);
    }

    /// <summary>
    /// Elements that include an autosequence take their own extractor; every other element goes to
    /// the path that excludes autosequences.
    /// </summary>
    private static async Task<IciTest> _ExtractTest(XElement xElement)
    {
      if (xElement.Name == _TEST_INCLUDING_AUTOSEQUENCE)
      {
        var autoSequence = await ExtractAutoSequenceAsync(xElement);
        return autoSequence;
      }

      var test = await ExtractTestExcludingAutoSequenceAsync(xElement);
      return test;
    }

    private static async Task _AddStructureObjectChildrenAsync(XElement databaseElement, IciProject project)
    {
      var context = new StructureObjectsLoader();
      context.tupleList = new List<Tuple<IciStructureObject, string>>();

      await XmlHelpers.GetChildElementsAsync(databaseElement, _STRUCTURE, _STRUCTURE_OBJECT, context.LoadStructureObjectsAsync);

      foreach (var tuple in context.tupleList)
      {
        var tupleEntry = new StructureObjectGuidMatcher();
        tupleEntry.tuple = tuple;

        var structureObject = tupleEntry.tuple.Item1;
        var parentGuid = tupleEntry.tuple.Item2;

        // locations and machines are on top of the structure tree
        if (string.IsNullOrEmpty(parentGuid) || parentGuid == _LOCATIONLIST || parentGuid == _MACHINELIST)
        {
          project.StructureObjects.Add(structureObject);
          continue;
        }

        // Searches the whole collected list for each object. For example, a child whose parent
        // guid is "A" attaches to the entry whose guid is "A". If no entry matches, the object is
        // added neither to a parent nor to the project.
        var parent = context.tupleList.FirstOrDefault(tupleEntry.MatchesGuid)?.Item1;
        if (parent != null)
        {
          structureObject.Parent = parent;
          parent.Children.Add(structureObject);
        }
      }
    }
  }
}
