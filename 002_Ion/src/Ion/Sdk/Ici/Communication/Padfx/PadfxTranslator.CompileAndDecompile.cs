using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Ion.Sdk.Ici.Communication.Padfx
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Xml.Linq;

	using Ion.Sdk.Ici.Data;
	using Ion.Sdk.Ici.Data.Projects;
	using Ion.Sdk.Ici.Data.StructureObjects;
	using Configuration = global::XmlHelpers.FormatTags;

	internal static partial class PadfxTranslator
	{
		#region Private Fields

		/// <summary>
		/// Builds the shared schema validators and the resource-file regex once for the type. Both
		/// validators are built with the same schema name and an empty second argument. The regex
		/// captures, as group File, a final path segment ending in .otx, .oas, .oal or .bif, in any
		/// letter case.
		/// </summary>
		static PadfxTranslator()
		{
			xmlValidatorBasic = new XmlSchemaValidator("padfx", string.Empty);
			xmlValidatorFull = new XmlSchemaValidator("padfx", string.Empty);
			ResourceRegex = new Regex(@"(?<File>[^/\\]+\.(otx|oas|oal|bif))", RegexOptions.Compiled | RegexOptions.IgnoreCase);
		}

		#endregion Private Fields

		#region Internal Methods

		/// <summary>
		/// Parses without throwing on a checksum mismatch and returns the project together with
		/// whether the checksum matched. It still throws when no resource name ends with the main
		/// extension (First), when the XML fails to load, or when basic schema validation fails.
		/// crcMatched stays true when the document has no padfx root, because the checksum is then
		/// never checked.
		/// </summary>
		internal static (IciProject project, bool crcMatched) CompileButNotThrowOnFail(IEnumerable<IciProjectResource> resources)
		{
			var resourceList = resources.ToList();

			// Choose the main resource
			var mainResource = resourceList.First(p => p.Name.EndsWith(Configuration.Filenames.ExtensionMain, StringComparison.OrdinalIgnoreCase));

			// Read the main resource
			var resourceBytes = mainResource.Read();

			// Skip the 3-byte header when present
			if (resourceBytes.Length > 2 && resourceBytes[0] == 15 && resourceBytes[1] == 11 && resourceBytes[2] == 15)
			{
				// The prefixed case copies from offset 3 into a buffer three bytes shorter than
				// the resource, so a 100-byte resource yields 97 bytes of XML. The checksum below
				// is then computed over these stripped bytes.
				var fileInfo = new byte[mainResource.Length - 3];
				Array.Copy(mainResource.Read(), 3, fileInfo, 0, fileInfo.Length);
				resourceBytes = fileInfo;
			}

			// Load and validate main resource
			var localProject = new IciProject();
			bool crcMatched = true;
			using (var stream = new MemoryStream(resourceBytes))
			{
				var db = XDocument.Load(stream);

				if (!xmlValidatorBasic.Validate(db))
				{
					throw new InvalidDataException("Schema Validation Failure");
				}

				var padxfRoot = db.Element("padfx");
				if (padxfRoot != null)
				{
					// Id
					string idValue = null;
					// The id attribute is read before the section fills because the checksum check
					// at the end compares against it.
					XmlHelpers.ReadTextValue<XAttribute>(value => idValue = value, padxfRoot.Attribute("id"));

					// Header
					FillHeader(padxfRoot, localProject);

					// Metadata
					FillMetadata(padxfRoot, localProject);

					// User
					FillUsers(padxfRoot, localProject);

					// Data
					FillData(padxfRoot, localProject);

					// Instrument
					FillInstruments(padxfRoot, localProject);

					// Logs
					FillLog(padxfRoot, localProject);

					// CRC
					crcMatched = XmlHelpers.VerifyChecksum(resourceBytes, "padfx", idValue);
				}
			}

			// Get flat structure objects
			var flatStructureObjects = GetFlatStructureObjects(localProject).ToList();

			// Indexes every loaded resource by its path, with backslashes turned into slashes,
			// plus '/' and the name. For example, RelativePath "res\\img" and Name "a.bif" give
			// "res/img/a.bif". A later resource with the same key overwrites an earlier one.
			var processedResources = new HashSet<IciProjectResource>();
			var resourceIndex = new Dictionary<string, IciProjectResource>();
			resourceList.ForEach(resource => resourceIndex[resource.RelativePath.Replace('\\', '/') + '/' + resource.Name] = resource);

			flatStructureObjects.Where(sobj => sobj.Resources != null)
				.ToList()
				.ForEach(sobj =>
				{
					// Each structure object resource read from the XML holds only a path and a
					// name with empty content. When its key matches a loaded resource, the slot is
					// replaced by that loaded instance and recorded as used. Unmatched entries
					// keep their empty placeholder.
					for (int i = 0; i < sobj.Resources.Count; i++)
					{
						var res = sobj.Resources[i];
						var resourceKey = res.RelativePath.Replace('\\', '/') + '/' + res.Name;
						if (resourceIndex.ContainsKey(resourceKey))
						{
							var resource = resourceIndex[resourceKey];
							sobj.Resources[i] = resource;
							processedResources.Add(resource);
						}
					}
				});

			// Only loaded resources that are neither the main file nor referenced by a structure
			// object become project-level resources, so no resource is listed in both places.
			localProject.Resources.AddRange(resourceList.Where(resource => resource != mainResource && processedResources.Contains(resource) == false));

			return (localProject, crcMatched);
		}

		/// <summary>
		/// Async twin of CompileButNotThrowOnFail with the same steps and results; only the first
		/// read of the main resource is awaited.
		/// </summary>
		internal static async Task<(IciProject project, bool crcMatched)> CompileButNotThrowOnFailAsync(IEnumerable<IciProjectResource> resources)
		{
			var resourceList = resources.ToList();

			// Choose the main resource
			var mainResource = resourceList.First(p => p.Name.EndsWith(Configuration.Filenames.ExtensionMain, StringComparison.OrdinalIgnoreCase));

			// Read the main resource
			var resourceBytes = await mainResource.ReadAsync();

			// Skip the 3-byte header when present
			if (resourceBytes.Length > 2 && resourceBytes[0] == 15 && resourceBytes[1] == 11 && resourceBytes[2] == 15)
			{
				var fileInfo = new byte[mainResource.Length - 3];
				Array.Copy(mainResource.Read(), 3, fileInfo, 0, fileInfo.Length);
				resourceBytes = fileInfo;
			}

			// Load and validate main resource
			var localProject = new IciProject();
			bool crcMatched = true;
			using (var stream = new MemoryStream(resourceBytes))
			{
				var db = XDocument.Load(stream);

				if (!xmlValidatorBasic.Validate(db))
				{
					throw new InvalidDataException("Schema Validation Failure");
				}

				var padxfRoot = db.Element("padfx");
				if (padxfRoot != null)
				{
					// Id
					string idValue = null;
					XmlHelpers.ReadTextValue<XAttribute>(value => idValue = value, padxfRoot.Attribute("id"));

					// Header
					FillHeader(padxfRoot, localProject);

					// Metadata
					FillMetadata(padxfRoot, localProject);

					// User
					FillUsers(padxfRoot, localProject);

					// Data
					FillData(padxfRoot, localProject);

					// Instrument
					FillInstruments(padxfRoot, localProject);

					// Logs
					FillLog(padxfRoot, localProject);

					// CRC
					crcMatched = XmlHelpers.VerifyChecksum(resourceBytes, "padfx", idValue);
				}
			}

			// Get flat structure objects
			var flatStructureObjects = GetFlatStructureObjects(localProject).ToList();

			var processedResources = new HashSet<IciProjectResource>();
			var resourceIndex = new Dictionary<string, IciProjectResource>();
			resourceList.ForEach(resource => resourceIndex[resource.RelativePath.Replace('\\', '/') + '/' + resource.Name] = resource);

			flatStructureObjects.Where(sobj => sobj.Resources != null)
				.ToList()
				.ForEach(sobj =>
				{
					for (int i = 0; i < sobj.Resources.Count; i++)
					{
						var res = sobj.Resources[i];
						var resourceKey = res.RelativePath.Replace('\\', '/') + '/' + res.Name;
						if (resourceIndex.ContainsKey(resourceKey))
						{
							var resource = resourceIndex[resourceKey];
							sobj.Resources[i] = resource;
							processedResources.Add(resource);
						}
					}
				});

			localProject.Resources.AddRange(resourceList.Where(resource => resource != mainResource && processedResources.Contains(resource) == false));

			return (localProject, crcMatched);
		}

		/// <summary>
		/// Throws CrcMismatchException when the stored checksum does not match and otherwise
		/// returns the parsed project. Schema and load failures propagate from the inner call.
		/// </summary>
		public static IciProject Compile(IEnumerable<IciProjectResource> resources)
		{
			var (project, crcMatched) = CompileButNotThrowOnFail(resources);
			if (crcMatched == false)
			{
				throw new CrcMismatchException();
			}

			return project;  // CRC check complete
		}

		public static async Task<IciProject> CompileAsync(IEnumerable<IciProjectResource> resources)
		{
			var (project, crcMatched) = await CompileButNotThrowOnFailAsync(resources);
			if (crcMatched == false)
			{
				throw new CrcMismatchException();
			}

			return project;  // CRC check complete
		}

		/// <summary>
		/// Converts an IciProject object into a collection of project resources.
		/// </summary>
		/// <param name="project">(IciProject) Object with the data to be converted to a padfx project.</param>
		/// <returns>The main resource followed by the project and structure object resources.</returns>
		public static IEnumerable<IciProjectResource> Decompile(IciProject project)
		{
			var result = new List<IciProjectResource>();

			// Update the last saved/edited time
			project.LastSavedDate = DateTime.Now.ToString("o");

			var xDocument = XmlHelpers.CreateDocument(GenerateDatabase(project));
			// The checksum attribute is written before the document is saved, so the bytes stored
			// in the main resource already contain it for the check made on compile.
			XmlHelpers.UpdateChecksumAttribute(xDocument, "padfx");

			using (var stream = new MemoryStream())
			{
				XmlHelpers.SaveDocument(xDocument, stream);
				result.Add(new IciProjectResource.Buffer(Configuration.Filenames.MainResource, string.Empty, stream.ToArray()));
			}

			// The output order is the main resource, then project-level resources, then each
			// structure object's resources in the order GetFlatStructureObjects yields them.
			result.AddRange(project.Resources);

			var flatStructureObjects = GetFlatStructureObjects(project);
			result.AddRange(flatStructureObjects.SelectMany(sobj => sobj.Resources));

			return result;
		}

		public static async Task<IEnumerable<IciProjectResource>> DecompileAsync(IciProject project)
		{
			var result = new List<IciProjectResource>();

			// Update the last saved/edited time
			project.LastSavedDate = DateTime.Now.ToString("o");

			var xDocument = XmlHelpers.CreateDocument(GenerateDatabase(project));
			XmlHelpers.UpdateChecksumAttribute(xDocument, "padfx");

			using (var stream = new MemoryStream())
			{
				XmlHelpers.SaveDocument(xDocument, stream);
				result.Add(new IciProjectResource.Buffer(Configuration.Filenames.MainResource, string.Empty, stream.ToArray()));
			}

			result.AddRange(project.Resources);

			var flatStructureObjects = GetFlatStructureObjects(project);
			result.AddRange(flatStructureObjects.SelectMany(sobj => sobj.Resources));

			return result;
		}

		/// <summary>
		/// Returns the element only when it has child elements or attributes. A null element, or
		/// one holding only text, comes back as null.
		/// </summary>
		public static XElement WhenNotEmpty(this XElement element)
		{
			if (element != null && (element.HasElements || element.HasAttributes))
			{
				return element;
			}

			return null;
		}
		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// Turns every backslash into a forward slash, the same normalization used for the resource
		/// keys in compilation.
		/// </summary>
		internal static string NormalizePath(string path) => path.Replace('\\', '/');

		#endregion Private Methods
	}
}
