/*
 * Builds the XML elements that describe an auto-sequence header and footer, and adds helpers for
 * auto-sequence properties and for flattening structure-object trees. The header nests a
 * configurator, and the configurator's parameters, connections and functions all go through the
 * same parameter builder. Header and footer both render their commands through
 * GenerateAutotestCommand. The async variants run the matching synchronous builder on the thread
 * pool. The property list is padded so that each of six required type names appears.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Configurator;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.StructureObjects;
using System;
using System.Threading.Tasks;
using Ion.Sdk.Ici.Data.Projects;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    internal static partial class PadfxTranslator
    {
        public static XElement GenerateAutotestHeader(IciAutoSequenceHeader header)
        {
            // A null or empty Name, Description or Image becomes null content, so the element is
            // still written but empty. The footer's Name is handled differently.
            return new XElement(
                "AutotestHeader",
                new XElement("Name", string.IsNullOrEmpty(header.Name) ? null : header.Name),
                new XElement("Description", string.IsNullOrEmpty(header.Description) ? null : header.Description),
                new XElement("Image", string.IsNullOrEmpty(header.Image) ? null : header.Image),
                GenerateConfigurator(header.Configurator),
                new XElement("Commands", header.Commands.Select(GenerateAutotestCommand)));
        }

        public static async Task<XElement> GenerateAutotestHeaderAsync(IciAutoSequenceHeader header)
        {
            // Task.Run moves the build onto a thread-pool thread, and any exception it throws
            // surfaces when the task is awaited.
            return await Task.Run(() => GenerateAutotestHeader(header));
        }

        public static XElement GenerateConfigurator(IciConfigurator configurator)
        {
            // A null configurator returns null, which XElement ignores as content, so the header
            // then has no Configurator element at all.
            return configurator == null ? null : new XElement("Configurator",
                    new XElement("Parameters", configurator.Parameters.Select(GenerateParameter)),
                    new XElement("Connections", configurator.Connections.Select(GenerateConnection)));
        }

        public static XElement GenerateParameter(IciParameter parameter)
        {
            // The identifier goes into an attribute and the value into a child element, so a null
            // Value gives an empty Value element.
            return new XElement("Parameter", new XAttribute("ParameterId", parameter.ParameterId), new XElement("Value", parameter.Value));
        }

        public static XElement GenerateConnection(IciConnection connection)
        {
            // Parameters is written even when it is empty, but Functions is left out entirely when
            // the connection has no functions.
            return new XElement(
                "Connection",
                new XElement("Parameters", connection.Parameters.Select(GenerateParameter)),
                connection.Functions.Any() ? new XElement("Functions", connection.Functions.Select(GenerateFunction)) : null);
        }

        public static XElement GenerateFunction(IciFunction function)
        {
            return new XElement("Function", new XElement("Parameters", function.Parameters.Select(GenerateParameter)));
        }

        public static XElement GenerateAutotestFooter(IciAutoSequenceFooter footer)
        {
            // Unlike the header, an empty footer name drops the Name element instead of writing it
            // empty.
            return new XElement(
                "AutotestFooter",
                string.IsNullOrEmpty(footer.Name) ? null : new XElement("Name", footer.Name),
                new XElement("Commands", footer.Commands.Select(GenerateAutotestCommand)));
        }

        public static async Task<XElement> GenerateAutotestFooterAsync(IciAutoSequenceFooter footer)
        {
            return await Task.Run(() => GenerateAutotestFooter(footer));
        }

        private static object GenerateAutotestProperty(IciAutoSequenceProperty value)
        {
            // The type name becomes an attribute and the value becomes the element's text, so a
            // null value leaves the element empty.
            return new XElement(
                "AutotestProperty",
                new XAttribute("Type", value.TypeName),
                value.Value);
        }

        private static object GenerateAutoSequenceProperties(List<IciAutoSequenceProperty> properties)
        {
            var element = new XElement("AutotestProperties",
                properties.Select(GenerateAutotestProperty));

            var requiredPropertyTypeNames = new[]
                                                {
                                                    "Server",
                                                    "Database",
                                                    "User",
                                                    "Password",
                                                    "OpenSequenceOnStart",
                                                    "OpenMeasurementOnStart"
                                                };

            // Matching uses exact, case-sensitive string equality. For example, if only Server and
            // Password are supplied, empty elements for Database, User, OpenSequenceOnStart and
            // OpenMeasurementOnStart are added after them, in that order.
            var missingProperties = requiredPropertyTypeNames.Where(
                propertyTypeName =>
                !properties.Any(property => property.TypeName == propertyTypeName));

            foreach (var propertyTypeName in missingProperties)
            {
                element.Add(new XElement("AutotestProperty", new XAttribute("Type", propertyTypeName)));
            }

            return element;
        }

        /// <summary>
        /// Returns a pre-order walk, with the parent listed before each child's subtree. For
        /// example, A with children B (which has child C) and D gives A, B, C, D. The recursion
        /// depth grows with the depth of the tree.
        /// </summary>
        private static IEnumerable<IciStructureObject> GetFlatStructureObjects(IciStructureObject item)
        {
            var result = new List<IciStructureObject>
                             {
                                 item
                             };

            foreach (var child in item.Children)
            {
                result.AddRange(GetFlatStructureObjects(child));
            }

            return result;
        }
        /// <summary>
        /// Joins the flattened tree of each root object, in the order the project lists them.
        /// </summary>
        private static IEnumerable<IciStructureObject> GetFlatStructureObjects(IciProject project)
        {
            var result = new List<IciStructureObject>();
            foreach (var item in project.StructureObjects)
            {
                result.AddRange(GetFlatStructureObjects(item));
            }
            return result;
        }
    }
}
