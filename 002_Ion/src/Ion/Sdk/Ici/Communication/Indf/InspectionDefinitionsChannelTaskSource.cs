/*
 * Reads and writes custom inspection definitions in one XML file. DownloadInspections loads the
 * file and translates every CIT element, at any depth, into a CustomInspection through
 * PadfxTranslator. UploadInspections reverses this: it wraps the generated elements in an
 * InspectionDefinitions root after a Header, stamps a checksum attribute and overwrites the file.
 * Dispose holds nothing to release.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Ion.Sdk.Ici.Communication.Padfx;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Idi;
using Ion.Sdk.Ipp;


namespace Ion.Sdk.Ici.Communication.Indf
{
    internal sealed class InspectionDefinitionsChannelTaskSource : IDisposable
    {
        private readonly string fileNamePath;

        public InspectionDefinitionsChannelTaskSource(string fileNamePath) 
            => this.fileNamePath = fileNamePath ?? throw new ArgumentNullException(nameof(fileNamePath), $"{nameof(InspectionDefinitionsChannelTaskSource)}: {nameof(fileNamePath)} not provided.");

        public void Dispose()
        {
        }

        /// <summary>
        /// Because this is an iterator, the existence check and the load run on the first
        /// enumeration, not at the call, so FileNotFoundException surfaces while iterating.
        /// </summary>
        public IEnumerable<CustomInspection> DownloadInspections()
        {
            if (!File.Exists(fileNamePath))
                throw new FileNotFoundException(fileNamePath);

            var definition = XDocument.Load(fileNamePath);

            var inspectionElements = from element in definition.Descendants("CIT") select element;

            foreach (var element in inspectionElements)
            {
                var inspection = PadfxTranslator.ExtractCustomInspection(element);
                yield return CustomInspection.From(inspection);
            }
        }

        public void UploadInspections(IEnumerable<CustomInspection> inspections)
        {
            var assemblyVersion = typeof(InspectionDefinitionsChannelTaskSource).Assembly.GetName().Version.ToString();

            var header = new XElement(
                "Header",
                new XElement("DatabaseVersion", Ddr.DataDisplayInfos.VersionInfo),
                new XElement("FileCreator", "SDK"),
                new XElement("FileOwner", "ELSALIX"),
                new XElement("AssemblyVersion", assemblyVersion), 
                new XElement("LastUsedDatabaseVersion", Ddr.DataDisplayInfos.VersionInfo),
                new XElement("LastSavedDate", DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"))
            );

            // The caller's sequence is enumerated here, while the XElement is built; only each
            // generated element reaches the output.
            var data = new XElement("Data", inspections.Select(inspection => new { inspection, iciInspection = inspection.ToObject() }).Select(c => new {
                c.inspection,
                c.iciInspection,
                element = PadfxTranslator.GenerateCustomInspection(c.iciInspection)
            }).Select(c => c.element));

            var document = new XDocument(new XElement("InspectionDefinitions", header, data));

            // Runs after header and data are both attached, so the checksum is taken over the
            // finished tree.
            XmlHelpers.UpdateChecksumAttribute(document, "InspectionDefinitions");

            // FileMode.Create replaces an existing file entirely instead of appending to it.
            using var fileStream = new FileStream(fileNamePath, FileMode.Create);
            XmlHelpers.SaveDocument(document, fileStream);
            fileStream.Close();
        }
    }
}
