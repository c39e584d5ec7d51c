/*
 * Serialises a project into a PADFX XML tree. GenerateDatabase builds a root element whose
 * children are the header, optional metadata, data, instruments, users and optional log, in that
 * order. Structure objects are written as one list, and each one names its parent by Guid, or by
 * the root marker when it has none. Empty sections come back as null, and XElement drops null
 * content, so those sections are left out of the output. Each Async variant runs the matching
 * synchronous builder on a thread-pool task.
 */
namespace Ion.Sdk.Ici.Communication.Padfx
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Ion.Sdk.Ici.Data.Log;
    using Ion.Sdk.Ici.Data.Projects;
    using Ion.Sdk.Ici.Data.StructureObjects;
    using PadfxSchema = global::XmlHelpers.FormatTags;

    internal static partial class PadfxTranslator
    {
        /// <summary>
        /// A null Guid on the object or its parent still yields an attribute or element. The
        /// object's own Guid becomes an empty string. A missing parent, or a parent whose Guid is
        /// null, becomes PadfxSchema.RootParentData.
        /// </summary>
        public static XElement GenerateStructureObject(IciStructureObject structureObject)
        {
            // Parameters and tests that convert to null are filtered out. The Parameters and Tests
            // elements are always written, even when empty. Attachments and Comment are passed as
            // null, and so omitted, when there are no resources or the comment is null or empty.
            return new XElement(
                PadfxSchema.StructureObject,
                new XAttribute(PadfxSchema.Guid, structureObject.Guid ?? string.Empty),
                new XElement(PadfxSchema.StructureObjectId, structureObject.StructureObjectId),
                new XElement(PadfxSchema.StructureObjectName, structureObject.Name),
                new XElement(PadfxSchema.StructureObjectParent, structureObject.Parent?.Guid ?? PadfxSchema.RootParentData),
                new XElement(PadfxSchema.StructureObjectParameters, structureObject.Parameters.Select(GenerateStructureObjectParameter).Where(value => value != null)),
                new XElement(PadfxSchema.StructureObjectTests, structureObject.Tests.Select(test => GenerateTest(test, false)).Where(value => value != null)),
                !structureObject.Resources.Any() ? null : new XElement(PadfxSchema.StructureObjectAttachments, structureObject.Resources.Select(GenerateAttachment)),
                string.IsNullOrEmpty(structureObject.Comment) ? null : new XElement(PadfxSchema.StructureObjectComment, structureObject.Comment));
        }

        /// <summary>
        /// ConfigureAwait(false) lets the await resume without returning to the caller's
        /// synchronisation context.
        /// </summary>
        public static async Task<XElement> GenerateStructureObjectAsync(IciStructureObject structureObject)
        {
            return await Task.Factory.StartNew(() => PadfxTranslator.GenerateStructureObject(structureObject)).ConfigureAwait(false);
        }

        public static XElement GenerateData(IEnumerable<IciStructureObject> structureObjects)
        {
            // The XElement constructor enumerates the sequence at once, so a lazy source is read
            // here, in input order.
            return new XElement(PadfxSchema.Data, structureObjects.Select(GenerateStructureObject));
        }

        public static async Task<XElement> GenerateDataAsync(IEnumerable<IciStructureObject> structureObjects)
        {
            return await Task.Factory.StartNew(() => PadfxTranslator.GenerateData(structureObjects)).ConfigureAwait(false);
        }

        public static XElement GenerateHeader(IciProject project)
        {
            // The Region element takes the region's RegionId, and the Language element takes its
            // ChildRegionId.
            return new XElement(
                PadfxSchema.Header,
                new XElement(PadfxSchema.Region, project.InRegion.RegionId),
                new XElement(PadfxSchema.Language, project.InRegion.ChildRegionId),
                new XElement(PadfxSchema.Creator, project.Creator),
                new XElement(PadfxSchema.IonSmartQcVersion, project.AssemblyVersion),
                new XElement(PadfxSchema.Owner, project.Owner),
                new XElement(PadfxSchema.DatabaseVersion, project.DatabaseVersion),
                new XElement(PadfxSchema.LastUsedDataDisplayVersion, project.LastUsedDataDisplayVersion),
                new XElement(PadfxSchema.SavedDate, project.LastSavedDate));
        }

        public static XElement GenerateMetadata(IciProject project)
        {
            // Returns null for an empty collection, so the database leaves out the Metadata
            // element. Null keys and values are written as empty strings.
            return project.Metadata.Count == 0 ? null : new XElement(
                PadfxSchema.Metadata,
                project.Metadata.Select(
                    item =>
                    {
                        return new XElement(
                            PadfxSchema.Property,
                            new XAttribute(PadfxSchema.Name, item.Key ?? string.Empty),
                            item.Value ?? string.Empty);
                    }));
        }

        public static XElement GenerateLog(IciProject project)
        {
            // Like the metadata, an empty log returns null and the Log element is not written. A
            // null type or text becomes an empty string.
            return project.Log.Count == 0 ? null : new XElement(
                PadfxSchema.Log,
                project.Log.Select(
                    item =>
                    {
                        return new XElement(
                            PadfxSchema.Message,
                            new XAttribute(PadfxSchema.Type, item.Type ?? string.Empty),
                            item.Text ?? string.Empty);
                    }));
        }

        public static XElement GenerateDatabase(IciProject project)
        {
            // The root Guid is always empty. Children appear in argument order, and any builder
            // that returns null adds nothing.
            return new XElement(
                PadfxSchema.RootElement,
                new XAttribute(PadfxSchema.Guid, string.Empty),
                GenerateHeader(project),
                GenerateMetadata(project),
                GenerateData(PadfxTranslator.GetFlatStructureObjects(project)),
                GenerateInstruments(project.Instruments),
                GenerateUsers(project),
                GenerateLog(project));
        }

        public static async Task<XElement> GenerateDatabaseAsync(IciProject project)
        {
            return await Task.Factory.StartNew(() => PadfxTranslator.GenerateDatabase(project)).ConfigureAwait(false);
        }
    }
}
