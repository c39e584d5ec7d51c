/*
 * Converts an autosequence group to and from a set of project resources, one of which is an XML
 * template document. Compile finds the resource whose extension matches the format and loads it as
 * XML. It fills the group's header, tree view and autosequence data from it, then keeps every
 * other resource as a side resource. The export path rebuilds the root element from the header,
 * tree-view and data generators, adds a checksum attribute and serializes it as the main resource,
 * ahead of the side resources. Each data step has a synchronous and an asynchronous form; the
 * header and tree-view steps are shared by both.
 */
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Projects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Grammar = global::XmlHelpers.FormatTags;
using Constants = global::XmlHelpers.FormatTags;

namespace Ion.Sdk.Ici.Communication.Atmpx
{
    /// <summary>
    /// Library for generating and extracting autotest templates
    /// </summary>
    internal static class AtmpxTranslator
    {
        /// <summary>
        /// Timestamp format for the creation date: two-digit day and month separated by dots,
        /// four-digit year, and a 24-hour clock with seconds.
        /// </summary>
        private const string XML_DATETIME_FORMAT = "dd.MM.yyyy HH:mm:ss";

        #region Import

        /// <summary>
        /// Copies seven header values into the group; the version and creation-date elements that
        /// GenerateHeader also writes are not read back here.
        /// </summary>
        private static void FillHeader(XElement autosequenceGroupElement, IciAutoSequenceGroup group)
        {
            var headerElement = autosequenceGroupElement.Element(Grammar.HEADER_ELEMENT);

            var headerExists = headerElement != null;

            // With no header element, every header property keeps whatever value the new group
            // already had.
            if (headerExists)
            {
                XmlHelpers.ReadTextValue(value => group.DatabaseVersion = value, headerElement.Element(Grammar.DATABASE_VERSION_ELEMENT));
                XmlHelpers.ReadUintValue(value => group.MasterRegionId = value, headerElement.Element(Grammar.MASTER_REGION_ID_ELEMENT));
                XmlHelpers.ReadUintValue(value => group.ChildRegionId = value, headerElement.Element(Grammar.CHILD_REGION_ID_ELEMENT));
                XmlHelpers.ReadTextValue(value => group.Guid = value, headerElement.Element(Grammar.GUID_ELEMENT));
                XmlHelpers.ReadTextValue(value => group.Creator = value, headerElement.Element(Grammar.CREATOR_ELEMENT));
                XmlHelpers.ReadTextValue(value => group.Owner = value, headerElement.Element(Grammar.OWNER_ELEMENT));
                XmlHelpers.ReadTextValue(value => group.AssemblyVersion = value, headerElement.Element(Grammar.ASSEMBLY_VERSION_ELEMENT));
            }
        }

        /// <summary>
        /// Builds one tree-view node from its XML, reading the id from an attribute and the other
        /// fields from child elements, so sibling order in the XML does not matter.
        /// </summary>
        private static IciAutoSequenceTreeViewNode ExtractTreeViewNode(XElement nodeXElement)
        {
            var treeViewNode = new IciAutoSequenceTreeViewNode();

            // Starts at 0, so if the reader never reports a value IsShortcut ends false; any
            // nonzero value, such as 1 or 2, becomes true.
            var shortcutValue = 0;

            XmlHelpers.ReadTextValue(value => treeViewNode.Id       = value, nodeXElement.Attribute(Grammar.NODE_ID_ATTRIBUTE));
            XmlHelpers.ReadTextValue(value => treeViewNode.Type     = value, nodeXElement.Element(Grammar.NODE_TYPE_ELEMENT));
            XmlHelpers.ReadTextValue(value => treeViewNode.ParentId = value, nodeXElement.Element(Grammar.NODE_PARENTID_ELEMENT));
            XmlHelpers.ReadTextValue(value => treeViewNode.Name     = value, nodeXElement.Element(Grammar.NODE_NAME_ELEMENT));
            XmlHelpers.ReadTextValue(value => treeViewNode.Link     = value, nodeXElement.Element(Grammar.NODE_LINK_ELEMENT));
            XmlHelpers.ReadIntValue(value => shortcutValue          = value, nodeXElement.Element(Grammar.NODE_ISSHORTCUT_ELEMENT));
            treeViewNode.IsShortcut = shortcutValue != 0;

            return treeViewNode;
        }

        /// <summary>
        /// Appends the nodes in document order to the group's existing node list, without clearing
        /// it first.
        /// </summary>
        private static void FillTreeView(XElement autosequenceGroupElement, IciAutoSequenceGroup group)
        {
            XmlHelpers.GetChildElements(autosequenceGroupElement,
                                        Grammar.TREEVIEW_ELEMENT,
                                        Grammar.TREEVIEW_NODE_ELEMENT,
                                        elements => group.TreeView.Nodes.AddRange(elements.Select(ExtractTreeViewNode)));
        }

        /// <summary>
        /// Autosequence parsing is handed to PadfxTranslator; this method only finds the data
        /// element and the autosequence container inside it.
        /// </summary>
        private static void FillData(XElement autosequenceGroupElement, IciAutoSequenceGroup autosequenceGroup)
        {
            var dataElement = autosequenceGroupElement.Element(Grammar.DATA_ELEMENT);

            XmlHelpers.GetChildElements(dataElement,
                                        Grammar.DATA_AUTOSEQUENCES_ELEMENT,
                                        Grammar.DATA_AUTOSEQUENCE_ELEMENT,
                                        elements => autosequenceGroup.Data.AutoSequences.AddRange(elements.Select(Padfx.PadfxTranslator.ExtractAutoSequence)));
        }

        /// <summary>
        /// Same lookup as FillData, but it starts every autosequence extraction and waits for all
        /// of them. Task.WhenAll returns results in input order, so the list matches document
        /// order.
        /// </summary>
        private static async Task FillDataAsync(XElement autosequenceGroupElement, IciAutoSequenceGroup autosequenceGroup)
        {
            var dataElement = autosequenceGroupElement.Element(Grammar.DATA_ELEMENT);

            await XmlHelpers.GetChildElementsAsync(dataElement,
                                Grammar.DATA_AUTOSEQUENCES_ELEMENT,
                                Grammar.DATA_AUTOSEQUENCE_ELEMENT,
                async elements => autosequenceGroup.Data.AutoSequences.AddRange(await Task.WhenAll(elements.Select(Padfx.PadfxTranslator.ExtractAutoSequenceAsync))));
        }

        #endregion

        #region Export

        /// <summary>
        /// Generate data part of the autotest template structure
        /// </summary>
        /// <returns>Data part of the autotest template</returns>
        private static XElement GenerateData(IciAutoSequenceGroup autosequenceGroup)
        {
            // The container holds one generated element per autosequence, in the order of the
            // group's list.
            return new XElement(Grammar.DATA_ELEMENT,
                                new XElement(Grammar.DATA_AUTOSEQUENCES_ELEMENT,
                                            (from autosequence in autosequenceGroup.Data.AutoSequences select Padfx.PadfxTranslator.GenerateAutoSequence(autosequence))));
        }

        /// <summary>
        /// Every GenerateAutoSequenceAsync task is started when Select is enumerated, and they run
        /// together. WhenAll keeps the input order, so the output matches GenerateData.
        /// </summary>
        private static async Task<XElement> GenerateDataAsync(IciAutoSequenceGroup autosequenceGroup)
        {
            return new XElement(Grammar.DATA_ELEMENT,
                                new XElement(Grammar.DATA_AUTOSEQUENCES_ELEMENT,
                                             await Task.WhenAll((from autosequence in autosequenceGroup.Data.AutoSequences select Padfx.PadfxTranslator.GenerateAutoSequenceAsync(autosequence)))));
        }

        /// <summary>
        /// Writes IsShortcut as 1 or 0, the integer form that ExtractTreeViewNode reads back.
        /// </summary>
        private static XElement GenerateTreeViewNode(IciAutoSequenceTreeViewNode node)
        {
            // A null Link yields null content, which LINQ to XML drops, so the link element is
            // left out instead of written empty.
            var treeViewNodeXElement = new XElement(Grammar.TREEVIEW_NODE_ELEMENT,
                                                   new XAttribute(Grammar.NODE_ID_ATTRIBUTE, node.Id),
                                                   new XElement(Grammar.NODE_TYPE_ELEMENT, node.Type),
                                                   new XElement(Grammar.NODE_NAME_ELEMENT, node.Name),
                                                   (node.Link != null ? new XElement(Grammar.NODE_LINK_ELEMENT, node.Link) : null),
                                                   new XElement(Grammar.NODE_PARENTID_ELEMENT, node.ParentId),
                                                   new XElement(Grammar.NODE_ISSHORTCUT_ELEMENT, node.IsShortcut ? 1 : 0));
            return treeViewNodeXElement;
        }

        /// <summary>
        /// Generate tree view part of the autotest template structure
        /// </summary>
        /// <returns>Tree view part of the autotest template</returns>
        internal static XElement GenerateTreeView(IciAutoSequenceGroup autosequenceGroup)
        {
            // Each node becomes its own element with no nesting; the hierarchy lives only in the
            // ParentId values.
            return new XElement(Grammar.TREEVIEW_ELEMENT,
                                 (from node in autosequenceGroup.TreeView.Nodes select GenerateTreeViewNode(node)));
        }

        /// <summary>
        /// Generate header part of the autotest template structure
        /// </summary>
        /// <returns>Header part of the autotest template</returns>
        public static XElement GenerateHeader(IciAutoSequenceGroup autosequenceGroup)
        {
            // CREATIONDATE uses the local clock at call time, so two exports of the same group
            // differ in this element.
            return new XElement(Grammar.HEADER_ELEMENT,
                                new XElement(Grammar.DATABASE_VERSION_ELEMENT, autosequenceGroup.DatabaseVersion),
                                new XElement(Grammar.MASTER_REGION_ID_ELEMENT, autosequenceGroup.MasterRegionId),
                                new XElement(Grammar.CHILD_REGION_ID_ELEMENT, autosequenceGroup.ChildRegionId),
                                new XElement(Grammar.GUID_ELEMENT, autosequenceGroup.Guid),
                                new XElement(Grammar.CREATOR_ELEMENT, autosequenceGroup.Creator),
                                new XElement(Grammar.OWNER_ELEMENT, autosequenceGroup.Owner),
                                new XElement(Grammar.ASSEMBLY_VERSION_ELEMENT, autosequenceGroup.AssemblyVersion),
                                new XElement(Grammar.VERSION_ELEMENT, autosequenceGroup.DatabaseVersion),
                                new XElement(Grammar.CREATIONDATE_ELEMENT, DateTime.Now.ToString(XML_DATETIME_FORMAT)));
        }

        /// <summary>
        /// Generate autotest template xml structure
        /// </summary>
        /// <returns>Autotest template xml structure</returns>
        public static XElement GenerateAutotestTemplate(IciAutoSequenceGroup autosequenceGroup)
        {
            // Children are header, tree view, then data, under a root that carries an empty
            // CONTENT attribute.
            return new XElement(Grammar.AUTOSEQUENCEGROUP_ELEMENT,
                                new XAttribute(Grammar.CONTENT, string.Empty),
                                GenerateHeader(autosequenceGroup),
                                GenerateTreeView(autosequenceGroup),
                                GenerateData(autosequenceGroup));
        }

        /// <summary>
        /// Only the data part runs asynchronously; the header and tree view are built first, on the
        /// calling thread.
        /// </summary>
        public static async Task<XElement> GenerateAutotestTemplateAsync(IciAutoSequenceGroup autosequenceGroup)
        {
            return new XElement(Grammar.AUTOSEQUENCEGROUP_ELEMENT,
                                new XAttribute(Grammar.CONTENT, string.Empty),
                                GenerateHeader(autosequenceGroup),
                                GenerateTreeView(autosequenceGroup),
                                await GenerateDataAsync(autosequenceGroup));
        }

        #endregion

        #region Extensions

        /// <summary>
        /// Requires at least one resource whose extension equals Grammar.EXTENSION. First throws
        /// InvalidOperationException when none matches, and the exact string comparison is
        /// case-sensitive.
        /// </summary>
        public static IciAutoSequenceGroup Compile(IEnumerable<IciProjectResource> resources)
        {
            var autosequenceGroup = new IciAutoSequenceGroup();

            // The list is materialized once because it is scanned twice, to find the main resource
            // and to collect the rest.
            var resourcesList  = resources.ToList();
            var mainResource   = resourcesList.First(value => Path.GetExtension(value.Name) == Grammar.EXTENSION);

            // The reader ignores DTDs and has no resolver, so no external entities or documents
            // are fetched during loading.
            using (var ms       = new MemoryStream(mainResource.Read()))
            using (var reader   = XmlReader.Create(ms, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                var document       = XDocument.Load(reader);

                var autosequenceGroupElement = document.Element(Grammar.AUTOSEQUENCEGROUP_ELEMENT);

                var elementExsists = autosequenceGroupElement != null;

                // If the root element is missing, the group keeps its default header, tree view
                // and data, but still receives the side resources below.
                if (elementExsists)
                {
                    string id = null;
                    // The value read into id is not used afterwards.
                    XmlHelpers.ReadTextValue(value => id = value, autosequenceGroupElement.Attribute(Grammar.CONTENT));

                    // Header, tree view and data each read their own part of the root
                    // independently, so the order of these calls does not affect the result.
                    FillHeader(autosequenceGroupElement, autosequenceGroup);
                    FillTreeView(autosequenceGroupElement, autosequenceGroup);
                    FillData(autosequenceGroupElement, autosequenceGroup);
                }
            }

            // Resources are excluded by name, not by reference, so any other resource sharing the
            // main resource's name is dropped too.
            autosequenceGroup.Resources.AddRange(from value in resourcesList
                                                 where value.Name != mainResource.Name
                                                 select value);

            return autosequenceGroup;
        }

        /// <summary>
        /// Same flow as Compile; only the autosequence data is parsed asynchronously.
        /// </summary>
        public static async Task<IciAutoSequenceGroup> CompileAsync(IEnumerable<IciProjectResource> resources)
        {
            var autosequenceGroup = new IciAutoSequenceGroup();

            var resourcesList  = resources.ToList();
            var mainResource   = resourcesList.First(value => Path.GetExtension(value.Name) == Grammar.EXTENSION);

            using (var ms       = new MemoryStream(mainResource.Read()))
            using (var reader   = XmlReader.Create(ms, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                var document       = XDocument.Load(reader);

                var autosequenceGroupElement = document.Element(Grammar.AUTOSEQUENCEGROUP_ELEMENT);

                var elementExsists = autosequenceGroupElement != null;

                if (elementExsists)
                {
                    string id = null;
                    XmlHelpers.ReadTextValue(value => id = value, autosequenceGroupElement.Attribute(Grammar.CONTENT));

                    FillHeader(autosequenceGroupElement, autosequenceGroup);
                    FillTreeView(autosequenceGroupElement, autosequenceGroup);
                    await FillDataAsync(autosequenceGroupElement, autosequenceGroup);
                }
            }

            autosequenceGroup.Resources.AddRange(from value in resourcesList
                                                 where value.Name != mainResource.Name
                                                 select value);

            return autosequenceGroup;
        }

        /// <summary>
        /// Produces the inverse of Compile. The generated main resource comes first and is followed
        /// by the group's own resources, in order.
        /// </summary>
        public static IEnumerable<IciProjectResource> Decompile(IciAutoSequenceGroup autosequenceGroup)
        {
            var resourcesList = new List<IciProjectResource>();

            var mainResourceDocument = XmlHelpers.CreateDocument(GenerateAutotestTemplate(autosequenceGroup));

            // The checksum is set after the document is fully built and before saving. Any change
            // made to the document after this point would not be reflected in it.
            XmlHelpers.UpdateChecksumAttribute(mainResourceDocument, Grammar.AUTOSEQUENCEGROUP_ELEMENT);

            using (var mainResourceStream = new MemoryStream())
            {
                XmlHelpers.SaveDocument(mainResourceDocument, mainResourceStream);

                // The main resource gets a fixed file name from the format constants, and an empty
                // string as its second argument. The bytes are copied out with ToArray before the
                // stream is disposed.
                var mainResource = new IciProjectResource.Buffer(Constants.PART_PROJECT_MAIN_FILENAME, string.Empty, mainResourceStream.ToArray());

                resourcesList.Add(mainResource);
            }

            // Side resources are added as they stand, after the main resource. A side resource
            // with the main file name would sit alongside it in the list.
            resourcesList.AddRange(autosequenceGroup.Resources);

            return resourcesList;
        }

        /// <summary>
        /// Asynchronous form of the export above; only the data generation is awaited, and the
        /// checksum and save steps run the same way.
        /// </summary>
        public static async Task<IEnumerable<IciProjectResource>> DecompileAsync(IciAutoSequenceGroup autosequenceGroup)
        {
            var resourcesList = new List<IciProjectResource>();

            var mainResourceDocument = XmlHelpers.CreateDocument(await GenerateAutotestTemplateAsync(autosequenceGroup));

            XmlHelpers.UpdateChecksumAttribute(mainResourceDocument, Grammar.AUTOSEQUENCEGROUP_ELEMENT);

            using (var mainResourceStream = new MemoryStream())
            {
                XmlHelpers.SaveDocument(mainResourceDocument, mainResourceStream);

                var mainResource = new IciProjectResource.Buffer(Constants.PART_PROJECT_MAIN_FILENAME,
                                                                 string.Empty,
                                                                 mainResourceStream.ToArray());

                resourcesList.Add(mainResource);
            }

            resourcesList.AddRange(autosequenceGroup.Resources);

            return resourcesList;
        }

        #endregion
    }
}
