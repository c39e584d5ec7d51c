/*
 * Converts between a project model and a set of resources containing a "padfx" XML document.
 * Loading finds the ".pad" resource, strips an optional three-byte prefix, validates and parses
 * the XML into an IciProject, and checks a checksum carried in the root's Version attribute. It
 * then swaps each structure object's resource references for matching input resources, found
 * through a shared HashedResourceIndexContext. Saving works the other way: it generates the XML,
 * stamps the checksum and bundles it with every project and structure resource. A separate helper
 * builds an auto-sequence from its XML element, including header, footer, properties and steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.AutoSequences;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.FilteredResources;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Metadata;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;

namespace Ion.Sdk.Ici.Communication.Padfx
{
    /// <summary>
    /// This class transforms PAD information in a different format
    /// </summary>
    static internal partial class PadfxTranslator
    {
        /// <summary>
        /// Returns the parsed project and whether the checksum matched; if the document has no
        /// "padfx" root, the project stays empty and the flag stays true.
        /// </summary>
        static internal async Task<(IciProject project, bool isSuccessful)> ExtractPadFromResourcesAsync(IEnumerable<IciProjectResource> resources)
        {
            #region Pad information extraction from resources

            var context = new HashedResourceIndexContext();

            //Initialize Result variable
            var project3 = new IciProject();
            var isCompiled = true;

            //Retrieve buffer from PAD resource
            var resourceList = resources.ToList();
            // LINQ First throws when no resource name ends in ".pad"; the == comparison is
            // case-sensitive, so ".PAD" does not match.
            context.mainResource = resourceList.First(value => Path.GetExtension(value.Name) == ".pad");
            var bytes = context.mainResource.Read();

            //Processing of the buffer into an instance of XDocument
            if (bytes.Length > 2 &&
                bytes[0] == 0xF &&
                bytes[1] == 0xB &&
                bytes[2] == 0xF)
            {
                // When the three prefix bytes are present, the buffer is re-read and copied from
                // offset 3, so the XML parser sees only the bytes after them.
                bytes = new byte[context.mainResource.Length - 3];
                Array.Copy(context.mainResource.Read(), 3, bytes, 0, bytes.Length);
            }
            using (var memoryStream = new MemoryStream(bytes))
            {

                var document = XDocument.Load(memoryStream);
                // Structural validation runs before any field is read, so malformed input fails
                // here rather than partway through filling the project.
                if (!xmlValidatorBasic.IsValid(document))
                {
                    throw new InvalidDataException("XML format is not valid");
                }

                var root = document.Element("padfx");
                if (root != null)
                {
                    var cursor = new ResourceContext();
                    cursor.idValue = null;
                    // The Version attribute's text is captured in cursor.idValue and later passed
                    // to VerifyChecksum as the expected value.
                    XmlHelpers.ReadTextValue(cursor.SetIdValue, root.Attribute("Version"));
                    FillHeader(root, project3);
                    FillMetadata(root, project3);
                    FillUsers(root, project3);
                    // The fill calls share project3 and run in this order; only the data section
                    // is awaited.
                    await FillDataAsync(root, project3);
                    FillInstruments(root, project3);
                    FillLog(root, project3);
                    // The checksum is computed over the same prefix-stripped bytes that were
                    // parsed.
                    isCompiled = XmlHelpers.VerifyChecksum(bytes, "padfx", cursor.idValue);
                }

            }

            #endregion

            #region PAD information post-processing and resource discovery

            //This section relates each measurement with it's correponding resource

            //Initialization of the processed resources and the resource index
            context.processedResources = new HashSet<IciProjectResource>();

            context.resourceIndex = new Dictionary<string, IciProjectResource>();

            //List of the flattened structure objects
            var structureObjectList = GetFlatStructureObjects(project3).ToList();

            // Every input resource is indexed first, so the loop below can look up any of them
            // regardless of list order.
            resourceList.ForEach(context.AddToHashedIndex);

            //List of the structure objects with resources
            foreach (var currentStructureObject in structureObjectList.Where(s => s.Resources.Count > 0))
                for (var index = 0; index < currentStructureObject.Resources.Count; ++index)
                {
                    var resource = currentStructureObject.Resources[index];
                    // For example, RelativePath "idt" and Name "a.xml" give the lookup key
                    // NormalizePath("idt\\a.xml"). Unmatched references are left unchanged.
                    var guid = NormalizePath(resource.RelativePath + "\\" + resource.Name);

                    //if the resource is found in the index:
                    if (context.resourceIndex.TryGetValue(guid, out IciProjectResource currentResource))
                    {
                        // Replacing the entry in place makes the structure object hold the actual
                        // input resource instead of the reference parsed from XML.
                        currentStructureObject.Resources[index] = currentResource;

                        context.processedResources.Add(currentResource);
                    }
                }

            // processedResources is already filled here, so IsPendingResource can take into
            // account which resources were attached to structure objects.
            project3.Resources.AddRange(resourceList.Where(context.IsPendingResource));

            #endregion

            return (project3, isCompiled);

        }

        static internal async Task<IEnumerable<IciProjectResource>> ExtractResourcesFromPadAsync(IciProject project)
        {
            // The save timestamp is set before the document is generated.
            project.LastSavedDate = DateTime.Now.ToString(ResourceTextDecoder.DecodeText("", 57671));

            var resourceList = new List<IciProjectResource>();

            #region Pad information generation

            var element = await GenerateDatabaseAsync(project);
            var document = XmlHelpers.CreateDocument(element);

            // The checksum is stamped into the Version attribute before saving, so the bytes
            // written below include it.
            XmlHelpers.UpdateChecksumAttribute(document, "Version");

            using (var memoryStream = new MemoryStream())
            {
                XmlHelpers.SaveDocument(document, memoryStream);
                // The generated document always comes first in the list, under a ".pad" name with
                // an empty relative path; this is what the loading method searches for.
                resourceList.Add(new IciProjectResource.Buffer("padexpress.pad", "", memoryStream.ToArray()));
            }
            #endregion

            #region Resource preparation

            /*
            Encapsulation of the idt and structure resources that are linked to structures and measurements in the current tree.                     
            */

            resourceList.AddRange(project.Resources);

            //List of the flattened structure objects
            var structureObjects2 = GetFlatStructureObjects(project);

            //Resources of every structure object
            foreach (var structure in structureObjects2)
            {
                // No deduplication is done, so a resource referenced by several structure objects,
                // or also held in project.Resources, appears once per reference.
                resourceList.AddRange(structure.Resources);
            }
            #endregion

            return resourceList;

        }

        static async Task<IciAutoSequence> ExtractAutotestFromXElementAsync(XElement xElement)
        {
            // The mapper's setters and callbacks write directly into context.autosequence, which
            // is returned at the end.
            var context = new AutoSequenceAsyncMapper();
            context.autosequence = new IciAutoSequence();

            //Filling of the general data

            XmlHelpers.ReadTextValue(context.SetGuid, xElement.Attribute("Name"));
            XmlHelpers.ReadTextValue(context.SetBaseGuid, xElement.Element("Id"));
            XmlHelpers.ReadTextValue(context.SetInstrumentGuid, xElement.Element(ResourceTextDecoder.DecodeText("", 57836)));
            XmlHelpers.ReadTextValue(context.SetUserGuid, xElement.Element(ResourceTextDecoder.DecodeText("", 63111)));
            XmlHelpers.ReadTextValue(context.SetStatus, xElement.Element(ResourceTextDecoder.DecodeText("", 62373)));
            XmlHelpers.ReadTextValue(context.SetComment, xElement.Element("Comment"));

            // Header and footer are optional; when absent, the auto-sequence keeps whatever
            // default those properties have.
            var headerElement = xElement.Element("L");
            if (headerElement != null)
            {
                context.autosequence.Header = await ExtractAutotestHeaderAsync(headerElement);
            }
            var footerElement = xElement.Element("F");
            if (footerElement != null)
            {
                context.autosequence.Footer = await ExtractAutotestFooterAsync(footerElement);
            }
            // Each matching child element is handed to the callback, which appends to the
            // auto-sequence.
            XmlHelpers.GetChildElements(xElement, ResourceTextDecoder.DecodeText("", 62077), ResourceTextDecoder.DecodeText("", 61061), context.AddProperties);
            await XmlHelpers.GetChildElementsAsync(xElement, "S", "T", context.AddStepsAsync);

            // This runs after the steps are added, so AllMeasurements includes them; each
            // measurement that needs a configurator receives the header's configurator.
            foreach (var measurement in context.autosequence.AllMeasurements.Where(m => ConfiguratorUtils.Measurement_RequiresConfigurator(m.MeasurementId)))
            {
                measurement.Configurator = context.autosequence.Header.Configurator;
            }

            return context.autosequence;
        }

    }
}
