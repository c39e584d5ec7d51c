/*
 * Builds auto-sequence model objects (commands, headers, footers, steps and predefined
 * inspections) from XML elements. Step extraction hands each command element to
 * ExtractCommandAsync, which picks a measurement or standard extractor from the element's Type
 * attribute; measurement commands then read their tests through ExtractTestAsync. Predefined
 * inspections recurse through nested child elements, and each parent is linked to its children
 * only after they are collected. The methods share no state: each creates a fresh object and fills
 * it through setter lambdas passed to XmlHelpers.
 */
namespace Ion.Sdk.Ici.Communication.Padfx
{
    using System.Xml.Linq;
    using Ion.Tools.Common.Ext;
    using System.Diagnostics.CodeAnalysis;
    using System;
    using System.Threading.Tasks;
    using Ion.Sdk.Ici.Data.AutoSequences;
    using Ion.Sdk.Ici.Data.Configurator;
    using Ion.Sdk.Ici.Data.Tests;
    using Ion.Sdk.Ici.Data.Identity;
    using System.Runtime.CompilerServices;

    internal static partial class PadfxTranslator
    {
        public static async Task<IciAutoSequenceCommand> ExtractCommandAsync([NotNull] XElement xElement)
        {
            // Starts as null, so a missing Type attribute leaves null in place and the check below
            // fails.
            string typeName = null;
            XmlHelpers.ReadTextValue(t => typeName = t, xElement.Attribute(nameof(IciAutoSequenceCommand.Type)));

            // The string == test is ordinal and case-sensitive. Only an exact match with the
            // measurement command's type name takes this branch; any other value, including null,
            // goes to the standard extractor.
            if (typeName == nameof(IciMeasurementAutoSequenceCommand))
            {
                return await ExtractMeasurementAutotestCommandAsync(xElement);
            }

            return ExtractStandardAutotestCommand(xElement);
        }

        /// <summary>
        /// The footer carries a name plus parameter names only. Each parameter becomes an orphan
        /// parameter holding just the element's text.
        /// </summary>
        public static async Task<IciAutoSequenceFooter> ExtractAutoSequenceFooterAsync([NotNull] XElement xElement)
        {
            var footer = new IciAutoSequenceFooter();
            XmlHelpers.ReadTextValue(n => footer.Name = n, xElement.Element(ResourceTextDecoder.DecodeText("", 61616)));

            await XmlHelpers.GetChildElementsAsync(
                xElement,
                nameof(footer.Parameters),
                nameof(IciAutoSequenceParameter),
                async parameters =>
                {
                    foreach (var p in parameters)
                    {
                        // One orphan parameter is added per element, in document order. Duplicate
                        // names become separate entries.
                        footer.Parameters.Add(new IciOrphanAutoSequenceParameter { Name = p.Value });
                    }
                });
            return footer;
        }

        public static async Task<IciAutoSequenceHeader> ExtractAutoSequenceHeaderAsync([NotNull] XElement xElement)
        {
            // Name, description and image are read from three child elements whose names come from
            // ResourceTextDecoder.
            var header = new IciAutoSequenceHeader();
            XmlHelpers.ReadTextValue(n => header.Name = n, xElement.Element(ResourceTextDecoder.DecodeText("", 62625)));
            XmlHelpers.ReadTextValue(d => header.Description = d, xElement.Element(ResourceTextDecoder.DecodeText("", 60900)));
            XmlHelpers.ReadTextValue(i => header.Image = i, xElement.Element(ResourceTextDecoder.DecodeText("", 60266)));

            var configuratorElement = xElement.Element(nameof(IciConfigurator));
            // The configurator element is optional. When it is absent, header.Configurator keeps
            // whatever value the constructor gave it.
            if (configuratorElement != null)
            {
                header.Configurator = ExtractConfigurator(configuratorElement);
            }

            await XmlHelpers.GetChildElementsAsync(
                xElement,
                nameof(header.AutoSequenceParameters),
                nameof(IciAutoSequenceParameter),
                async parameters =>
                {
                    foreach (var p in parameters)
                    {
                        header.AutoSequenceParameters.Add(new IciOrphanAutoSequenceParameter { Name = p.Value });
                    }
                });

            return header;
        }

        public static async Task<IciAutoSequenceStep> ExtractAutoSequenceStepAsync([NotNull] XElement xElement, [MaybeNull] IciConfigurator configurator)
        {
            var step = new IciAutoSequenceStep();

            // Number and TestCount are read as integers from child elements named after the
            // properties.
            XmlHelpers.ReadIntValue(i => step.Number = i, xElement.Element(nameof(IciAutoSequenceStep.Number)));
            XmlHelpers.ReadIntValue(i => step.TestCount = i, xElement.Element(nameof(IciAutoSequenceStep.TestCount)));
            // Step parameters are read with the synchronous helper, and this runs before any
            // command is extracted.
            XmlHelpers.GetChildElements(
                xElement,
                ResourceTextDecoder.DecodeText("", 60794),
                ResourceTextDecoder.DecodeText("", 60309),
                parameters =>
                {
                    foreach (var p in parameters)
                    {
                        step.Parameters.Add(new IciOrphanAutoSequenceParameter { Name = p.Value });
                    }
                });

            await XmlHelpers.GetChildElementsAsync(
                xElement,
                nameof(step.Commands),
                nameof(IciStandardAutoSequenceCommand) + "|" + nameof(IciMeasurementAutoSequenceCommand),
                    async commands =>
                    {
                        foreach (var c in commands)
                        {
                            // Each command is awaited before the next one starts, so step.Commands
                            // keeps document order.
                            var command = await ExtractCommandAsync(c).ConfigureAwait(false);

                            step.Commands.Add(command);
                        }
                    });
            return step;
        }

        private static async Task<IciMeasurementAutoSequenceCommand> ExtractMeasurementAutotestCommandAsync(XElement xElement)
        {
            var command = new IciMeasurementAutoSequenceCommand();

            XmlHelpers.ReadIntValue(i => command.TestConditionIndex = i, xElement.Element(nameof(IciAutoSequenceCommand.TestConditionIndex)));
            // Tests are gathered from a decoded container name, and an array of three decoded
            // element names is passed to the filter helper.
            await XmlHelpers.FilterChildElementsAsync(
                xElement,
                ResourceTextDecoder.DecodeText("", 59122),
                new[] { ResourceTextDecoder.DecodeText("", 60262), ResourceTextDecoder.DecodeText("", 58661), ResourceTextDecoder.DecodeText("", 57892) },
                async tests =>
                {
                    foreach (var t in tests)
                    {
                        // Tests are extracted one at a time and appended in the order the helper
                        // returns them.
                        command.Tests.Add(await ExtractTestAsync(t));
                    }
                });
            return command;
        }

        public static async Task<IciPredefinedInspection> ExtractPredefinedInspectionAsync([NotNull] XElement xElement)
        {
            // Parent starts as null because a top-level inspection has no parent. A nested
            // inspection gets its real parent assigned afterwards by its caller.
            var inspection = new IciPredefinedInspection { Parent = null };

            XmlHelpers.ReadTextValue(g => inspection.Guid = g, xElement.Attribute(ResourceTextDecoder.DecodeText("", 59301)));
            // InspectionId is read as an integer and TestDateTime as a date. The Guid-style fields
            // are kept as raw text and are not parsed.
            XmlHelpers.ReadIntValue(i => inspection.InspectionId = i, xElement.Element(ResourceTextDecoder.DecodeText("", 59079)));
            XmlHelpers.ReadTextValue(g => inspection.InstrumentGuid = g, xElement.Element(ResourceTextDecoder.DecodeText("", 60209)));
            XmlHelpers.ReadTextValue(g => inspection.BaseGuid = g, xElement.Element(ResourceTextDecoder.DecodeText("", 58586)));
            XmlHelpers.ReadTextValue(g => inspection.UserGuid = g, xElement.Element(ResourceTextDecoder.DecodeText("", 60263)));
            XmlHelpers.ReadDateValue(d => inspection.TestDateTime = d, xElement.Element(ResourceTextDecoder.DecodeText("", 63526)));
            XmlHelpers.ReadTextValue(s => inspection.Status = s, xElement.Element(ResourceTextDecoder.DecodeText("", 59701)));
            XmlHelpers.ReadTextValue(c => inspection.Comment = c, xElement.Element(ResourceTextDecoder.DecodeText("", 58739)));

            await XmlHelpers.GetChildElementsAsync(
                xElement,
                ResourceTextDecoder.DecodeText("", 62235),
                ResourceTextDecoder.DecodeText("", 60742),
                async children =>
                {
                    foreach (var c in children)
                    {
                        // Recursion goes as deep as the XML nesting. Each nested call fills its
                        // own children and links them before it returns here.
                        var child = await ExtractPredefinedInspectionAsync(c);
                        inspection.Children.Add(child);
                    }
                });

            // Linking runs only after all children are added. The Parent = null set inside each
            // recursive call is replaced here, so every level of the tree ends up pointing at its
            // direct parent.
            inspection.Children.ForEach(c => c.Parent = inspection);
            return inspection;
        }
    }
}
