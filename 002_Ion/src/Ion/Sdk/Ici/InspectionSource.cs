/*
 * Reads and writes custom inspection definitions as one XML file at a path fixed at construction.
 * Download loads the whole file, turns each CustomInspection element into an object through
 * PadfxTranslator, then into a CustomInspection through CustomInspection.FromAsync. Upload does
 * the reverse: it builds a host-information header, converts every inspection to XML, stamps a
 * checksum on the root and overwrites the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Idi;
using Ion.Sdk.Ici.Communication.Padfx;
using Ion.Sdk.Ici.Data.Tests;
using XNames = global::XmlHelpers.FormatTags;

namespace Ion.Sdk.Ici
{
    internal sealed class InspectionSource : IInspectionDefinitionsTaskSource
    {
        /// <summary>
        /// Both download and upload use this one path, so an upload replaces whatever a later
        /// download reads.
        /// </summary>
        private readonly string inspectionsFilePath;

        public InspectionSource(string inspectionsFilePath)
        {
            // Only null is rejected here; whether the file exists is checked at download time.
            if (inspectionsFilePath is null)
                throw new ArgumentNullException(nameof(inspectionsFilePath));

            this.inspectionsFilePath = inspectionsFilePath;
        }

        /// <summary>
        /// Nothing is held between calls because each operation opens and closes the file itself.
        /// </summary>
        public void Dispose()
        {
        }

        public async Task<IEnumerable<CustomInspection>> DownloadInspectionsAsync()
        {
            if (!System.IO.File.Exists(inspectionsFilePath))
                throw new System.IO.FileNotFoundException(inspectionsFilePath);

            var result = new List<CustomInspection>();
            // The synchronous XML load runs on the thread pool, and the whole file is held in
            // memory.
            var document = await Task.Run(() => XDocument.Load(inspectionsFilePath));
            var inspectionElements = document.Descendants(XNames.CustomInspection)
                                             .Select(x => x);
            // Elements are awaited one at a time, so the result keeps document order, and one
            // failing element makes the whole download fail with no partial list returned.
            foreach (var inspectionElement in inspectionElements)
            {
                var customInspection = PadfxTranslator.ExtractCustomInspection(inspectionElement);
                var inspectionDefinition = await CustomInspection.FromAsync(customInspection);
                result.Add(inspectionDefinition);
            }
            return result;
        }

        public async Task UploadInspectionsAsync(IEnumerable<CustomInspection> inspectionDefinitions)
        {
            var versionInfo = await DataDisplayInfosAsync.GetVersionInfo();

            var hostInformation = new XElement(XNames.HostInformation, 
                                                new XElement(XNames.FirmwareVersion, versionInfo),
                                                new XElement(XNames.Pixel, "Presents"),
                                                new XElement(XNames.AgentName, "Ion Inspection Creation API"), 
                                                new XElement(XNames.AgentVersion, typeof(InspectionSource).Assembly.GetName().Version.ToString()),
                                                new XElement(XNames.FxStdValueSetVersion, versionInfo),
                                                new XElement(XNames.TimestampUtc, DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")));
                                                
            // All conversions start together, but Task.WhenAll returns them in input order; if any
            // fails, the file is not written.
            var innerElements = await Task.WhenAll(inspectionDefinitions.Select(x => BuildInspectionElementAsync(x)));
            var customInspections = new XElement(XNames.CustomInspections, innerElements);
            var document = new XDocument(new XElement(XNames.Explorer, hostInformation, customInspections));
            await Task.Run(() =>
            {
                // The checksum must be computed after the tree is complete, since any later change
                // to the document would not match it.
                XmlHelpers.UpdateChecksumAttribute(document, XNames.Explorer);
                // FileMode.Create truncates an existing file or creates a new one.
                using (var stream = new System.IO.FileStream(inspectionsFilePath, System.IO.FileMode.Create))
                {
                    XmlHelpers.SaveDocument(document, stream);
                    stream.Close();
                }
            });
        }

        internal static async Task<XElement> BuildInspectionElementAsync(CustomInspection inspectionDefinition)
        {
            var customInspection = await inspectionDefinition.ToObjectAsync<IciCustomInspection>();
            return await PadfxTranslator.GenerateCustomInspectionAsync(customInspection);
        }
    }
}
