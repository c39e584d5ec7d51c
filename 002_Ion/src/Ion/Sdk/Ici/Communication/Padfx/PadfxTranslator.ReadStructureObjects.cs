/*
 * Reads the padfx XML into project objects. Header fields, metadata properties and log messages
 * fill an existing IciProject, while structure objects with their parameters, tests and resources
 * are built from single elements. Each value is copied through XmlHelpers read calls that pass the
 * parsed value to a setter lambda. A structure object comes back paired with its parent Guid text.
 * Its resources are placeholders with empty content, which CompileButNotThrowOnFail later swaps
 * for loaded resources by path.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Log;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using Serilog;
using Serilog.Core;
using Ion.Sdk.Shared;  
using Ion.Sdk.Ddr;  
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;

using System.Xml.Linq;

#endregion

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        #region Public Methods

        /// <summary>
        /// Builds a parameter from a Values element. The Type attribute is parsed with Enum.Parse,
        /// which here is case-sensitive and throws ArgumentException for a name the enum does not
        /// define. Each Values/Value child is converted by
        /// ExtractStructureObjectParameterGenericValue and appended in document order.
        /// </summary>
        public static IciBaseParameterWithGenericValue ExtractStructureObjectParameterWithGenericValue(XElement xElement)
        {
            var valuesElement = xElement.Element("Values");
            var outputParameter = new IciBaseParameterWithGenericValue();

            XmlHelpers.ReadTextValue(new Action<String>(value => outputParameter.Type = (IciBaseParameterWithGenericValue.GenericValueType)Enum.Parse(typeof(IciBaseParameterWithGenericValue.GenericValueType), value)), valuesElement?.Attribute("Type"));

            XmlHelpers.GetChildElements(xElement, "Values", "Value", new Action<IEnumerable<XElement>>(elements => outputParameter.Values.AddRange(elements.Select(ExtractStructureObjectParameterGenericValue))));

            return outputParameter;
        }

        public static IciBaseParameter ExtractStructureObjectParameter(XElement xElement)
        {
            // The presence of any Values child selects the generic-value form; without one, the
            // parameter is read as a general value.
            var hasOnlyValuesElement = xElement.Element("Values") != null;

            IciBaseParameter outputParameter;
            if (hasOnlyValuesElement)
            {
                outputParameter = ExtractStructureObjectParameterWithGenericValue(xElement);
            }
            else
            {
                outputParameter = ExtractStructureObjectParameterWithGeneralValue(xElement);
            }

            XmlHelpers.ReadIntValue(new Action<Int32>(value => outputParameter.ParameterId = value), xElement.Attribute("ParameterId"));

            // The rounding call comes after ParameterId is set, so the parameter it receives
            // already carries its parsed id.
            RoundBifacialityFactor(outputParameter, 626, 694);

            return outputParameter;
        }

        /// <summary>
        /// Splits a resource path into a name and a folder. For "a/b/c.otx" the regex matches
        /// "c.otx" at index 4, so the name is "c.otx" and the folder is "a/b/" trimmed of trailing
        /// slashes to "a/b". Without a match, the whole text becomes the name with an empty folder.
        /// Content is an empty byte array in both branches; it serves only as a placeholder until
        /// compilation swaps in the loaded resource.
        /// </summary>
        public static IciProjectResource ExtractStructureResource(XElement element)
        {
            var match = ResourceRegex.Match(element.Value);
            IciProjectResource resource = match.Success ? new IciProjectResource.Buffer(match.Groups["File"].Value, element.Value.Substring(0, match.Index).TrimEnd('/', '\\'), Array.Empty<byte>()) : new IciProjectResource.Buffer(element.Value, "", Array.Empty<byte>());
            return resource;
        }

        /// <summary>
        /// Reads a plain parameter: ParameterId from the attribute and Value from the text of the
        /// Value child element.
        /// </summary>
        public static IciParameter ExtractParameter(XElement xElement)
        {
            var parameter = new IciParameter();

            XmlHelpers.ReadIntValue(new Action<Int32>(value => parameter.ParameterId = value), xElement.Attribute("ParameterId"));

            XmlHelpers.ReadTextValue(new Action<String>(value => parameter.Value = value), xElement.Element("Value"));

            return parameter;
        }

        /// <summary>
        /// Builds one structure object from its element. The parent is not linked here:
        /// ParentStructureObjectGuid is returned as the tuple's second item and stays null unless
        /// ReadTextValue delivers a value. Only SingleTest, PredefinedInspection, CustomInspection
        /// and AutoSequence children of Tests are read. Tests for which ExtractTest returns null
        /// are dropped, as are resources with a null name.
        /// </summary>
        public static Tuple<IciStructureObject, String> ExtractStructureObject(XElement xElement)
        {
            var structureObject = new IciStructureObject();
            String parentGuid = null;

            XmlHelpers.ReadTextValue(new Action<String>(value => structureObject.Guid = value), xElement.Attribute("Guid"));
            XmlHelpers.ReadTextValue(new Action<String>(value => structureObject.Name = value), xElement.Element("Name"));
            XmlHelpers.ReadIntValue(new Action<Int32>(value => structureObject.StructureObjectId = value), xElement.Element("StructureObjectID"));
            XmlHelpers.ReadTextValue(new Action<String>(value => structureObject.Comment = value), xElement.Element("Comment"));
            XmlHelpers.ReadTextValue(new Action<String>(value => { parentGuid = value; }), xElement.Element("ParentStructureObjectGuid"));

            XmlHelpers.GetChildElements(xElement, "Parameters", "Parameter", new Action<IEnumerable<XElement>>(elements => structureObject.Parameters.AddRange(elements.Select(ExtractStructureObjectParameter))));

            XmlHelpers.FilterChildElements(xElement, "Tests", new[] { "SingleTest", "PredefinedInspection", "CustomInspection", "AutoSequence" }, new Action<IEnumerable<XElement>>(elements => structureObject.Tests.AddRange(elements.Select(ExtractTest).Where(value => value != null))));

            XmlHelpers.GetChildElements(xElement, "Resources", "Resource", new Action<IEnumerable<XElement>>(elements => structureObject.Resources.AddRange(elements.Select(ExtractStructureResource).Where(resource => resource.Name != null))));

            return Tuple.Create(structureObject, parentGuid);
        }

        /// <summary>
        /// Produces the same result as ExtractStructureObject. It has no await, so it completes
        /// synchronously.
        /// </summary>
        public static async Task<Tuple<IciStructureObject, String>> ExtractStructureObjectAsync(XElement xElement)
        {
            var structureObject = new IciStructureObject();
            String parentGuid = null;

            XmlHelpers.ReadTextValue(new Action<String>(value => structureObject.Guid = value), xElement.Attribute("Guid"));
            XmlHelpers.ReadTextValue(new Action<String>(value => structureObject.Name = value), xElement.Element("Name"));
            XmlHelpers.ReadIntValue(new Action<Int32>(value => structureObject.StructureObjectId = value), xElement.Element("StructureObjectID"));
            XmlHelpers.ReadTextValue(new Action<String>(value => structureObject.Comment = value), xElement.Element("Comment"));
            XmlHelpers.ReadTextValue(new Action<String>(value => { parentGuid = value; }), xElement.Element("ParentStructureObjectGuid"));

            XmlHelpers.GetChildElements(xElement, "Parameters", "Parameter", new Action<IEnumerable<XElement>>(elements => structureObject.Parameters.AddRange(elements.Select(ExtractStructureObjectParameter))));

            XmlHelpers.FilterChildElements(xElement, "Tests", new[] { "SingleTest", "PredefinedInspection", "CustomInspection", "AutoSequence" }, new Action<IEnumerable<XElement>>(elements => structureObject.Tests.AddRange(elements.Select(ExtractTest).Where(value => value != null))));

            XmlHelpers.GetChildElements(xElement, "Resources", "Resource", new Action<IEnumerable<XElement>>(elements => structureObject.Resources.AddRange(elements.Select(ExtractStructureResource).Where(resource => resource.Name != null))));

            return Tuple.Create(structureObject, parentGuid);
        }

        public static void FillHeader(XElement databaseElement, IciProject project)
        {
            var header = databaseElement.Element("Header");
            var isHeaderNull = header == null;

            if (!isHeaderNull)
            {
                XmlHelpers.ReadUintValue(new Action<UInt32>(value => project.InRegion.RegionId = value), header.Element("RegionId"));
                XmlHelpers.ReadUintValue(new Action<UInt32>(value => project.InRegion.ChildRegionId = value), header.Element("ChildRegionId"));

                XmlHelpers.ReadTextValue(new Action<String>(value => project.Creator = value), header.Element("Creator"));
                XmlHelpers.ReadTextValue(new Action<String>(value => project.AssemblyVersion = value), header.Element("AssemblyVersion"));
                XmlHelpers.ReadTextValue(new Action<String>(value => project.Owner = value), header.Element("Owner"));

                XmlHelpers.ReadTextValue(new Action<String>(value => project.DatabaseVersion = value), header.Element("DatabaseVersion"));
                XmlHelpers.ReadTextValue(new Action<String>(value => project.LastUsedDataDisplayVersion = value), header.Element("LastUsedDataDisplayVersion"));
                XmlHelpers.ReadTextValue(new Action<String>(value => project.LastSavedDate = value), header.Element("LastSavedDate"));
            }
        }

        /// <summary>
        /// Adds one name/value pair per Property element found at any depth under Metadata, because
        /// Descendants is used rather than Elements. Every Property needs a Name attribute, since
        /// reading Value of a missing attribute throws NullReferenceException.
        /// </summary>
        public static void FillMetadata(XElement databaseElement, IciProject project)
        {
            var metadataElement = databaseElement.Element("Metadata");

            if (metadataElement != null)
            {
                project.Metadata.AddRange(metadataElement.Descendants("Property").Select(item => new KeyValuePair<String, String>(item.Attribute("Name").Value, item.Value)));
            }
        }

        /// <summary>
        /// Adds one log message per Message element at any depth under Log, taking its text and its
        /// Type attribute. A Message without a Type attribute throws NullReferenceException.
        /// </summary>
        public static void FillLog(XElement databaseElement, IciProject project)
        {
            var logElement = databaseElement.Element("Log");

            if (logElement != null)
            {
                project.Log.AddRange(logElement.Descendants("Message").Select(item => new IciLogMessage { Text = item.Value, Type = item.Attribute("Type").Value }));
            }
        }

        #endregion
    }
}
