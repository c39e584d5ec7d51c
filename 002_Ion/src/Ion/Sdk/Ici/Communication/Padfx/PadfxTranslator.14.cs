/*
 * Turns Padfx XML payloads into IciProject objects, either fetched from the service for a region
 * pair or rebuilt from stored project resources. Both paths base64-decode and zlib-inflate the
 * body, parse it with LINQ to XML, fill the project header through GetHeader, collect instrument
 * items by category, and extract structure-object elements as (object, parent Guid) pairs.
 * GetStructureObjectHierarchy then links those pairs into a tree, using a list it shares with its
 * local functions. Inspection tests on structure-object parameters are resolved against the
 * primary and then the custom inspection catalogues, in a synchronous and an asynchronous variant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Errors;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;
using Ion.Sdk.Ipp.Definitions;
using Ion.Sdk.Shared;
using Ion.Tools.Interop.Compressor;
using Serilog;

namespace Ion.Sdk.Ici.Communication.Padfx
{
	internal static partial class PadfxTranslator
	{
		#region Get

		/// <summary>
		/// Sends a request carrying both region ids. When a reply arrives, its Parameter is decoded
		/// as base64, inflated with zlib and read as UTF-8 XML. A null reply yields an IciProject
		/// with only default values rather than an exception. Elements are navigated without null
		/// checks, so a reply lacking any expected element throws NullReferenceException.
		/// </summary>
		public static async ValueTask<IciProject> GetExportProjectAsync(ILogger log, IIdiSdk idiSdk, uint regionId, uint childRegionId)
		{
			log?.Information("Get project: Successfully got project {projectResult}", 0);

			var project = new IciProject();

			// Parameters
			uint reqId = 0;
			string soapType = PadfxXmlTags.ProjectStructure.Name;
			string xmlTemplateName = PadfxXmlTemplates.GetExportProject.Value;
			var tupleList = new List<(string, string)>();

			tupleList.Add((PadfxBase.RegionIdToken, regionId.ToString()));
			tupleList.Add((PadfxBase.ChildRegionIdToken, childRegionId.ToString()));

			// Request
			var request = PadfxXmlMessageHelper.GetRequestMessageXml(reqId, xmlTemplateName, tupleList);

			var result = await idiSdk.PadfxGetAsync(soapType, request);
			if (result != null)
			{
				var requestResult = result.Parameter;
				var bytes = Convert.FromBase64String(requestResult);
				var bytes2 = await Zlib.InflateToBytesAsync(bytes);

				var stringBuilder = new StringBuilder(Encoding.UTF8.GetString(bytes2));
				// The builder is passed by ref, so the helper may change or replace it; the string
				// is taken for XDocument.Parse only after this call.
				PadfxXmlMessageHelper.StandardizeXmlBeforeParsing(ref stringBuilder);
				var xDoc = XDocument.Parse(stringBuilder.ToString());

				var saveHeader = xDoc.Root.Element(PadfxXmlTags.SaveHeader.Tag);
				PadfxTranslator.GetHeader(saveHeader, ref project);

				var saveBody = xDoc.Root.Element(PadfxXmlTags.SaveBody.Tag);

				var exportHeader = saveBody.Element(PadfxXmlTags.Header.Tag);
				// Two region headers are read: the current-region header directly under the export
				// header, and the one nested under its InnerRegion element.
				var innerRegion = exportHeader.Element(PadfxXmlTags.ExportHeader.Tag).Element(PadfxXmlTags.HeaderCurrentRegion.Tag);
				var outerRegion = exportHeader.Element(PadfxXmlTags.ExportHeader.Tag).Element(PadfxXmlTags.InnerRegion.Tag).Element(PadfxXmlTags.HeaderCurrentRegion.Tag);

				project.Creator = (string)innerRegion.Element(PadfxXmlTags.RegionOwner.Tag);
				project.AssemblyVersion = (string)outerRegion.Element(PadfxXmlTags.RegionAssemblyVersion.Tag);
				project.Owner = (string)outerRegion.Element(PadfxXmlTags.RegionOwner.Tag);
				project.DatabaseVersion = (string)innerRegion.Element(PadfxXmlTags.RegionAssemblyVersion.Tag);
				project.LastUsedDataDisplayVersion = (string)innerRegion.Element(PadfxXmlTags.RegionLastLayoutType.Tag);
				project.LastSavedDate = (string)exportHeader.Element(PadfxXmlTags.ExportHeader.Tag).Element(PadfxXmlTags.HeaderSaveDate.Tag);

				var exportBody = saveBody.Element(PadfxXmlTags.Body.Tag);
				var exportBuffer = exportBody.Element(PadfxXmlTags.ExportBuffer.Tag);

				// Casting an XElement to int? gives null when the category element is absent, and
				// null never equals an int, so items without a category id are skipped;
				// non-integer content throws FormatException. Descendants matches items at any
				// depth in the buffer.
				var instrumentElements = exportBuffer.Descendants(PadfxXmlTags.Item.Tag).Where(element => (int?)element.Element(PadfxXmlTags.ItemCategoryId.Tag) == (int)Category.Instrument).ToList();
				project.Instruments.AddRange(instrumentElements.Select(ExtractInstrument));

				// Only the first Item child of the export buffer is searched for structure
				// elements.
				var structureObjectElements = exportBuffer.Element(PadfxXmlTags.Item.Tag).Descendants(PadfxXmlTags.ItemStructure.Tag).ToList();
				var structureObjectTupleList = new List<Tuple<IciStructureObject, string>>();
				structureObjectTupleList.AddRange(structureObjectElements.Select(ExtractStructureObject));

				// Runs after every pair is extracted, because a child can appear before its parent
				// and is matched by Guid across the whole list.
				PadfxTranslator.GetStructureObjectHierarchy(ref project, ref structureObjectTupleList);

				var resourceElements = exportBuffer.Descendants(PadfxXmlTags.Item.Tag).Where(element => (int?)element.Element(PadfxXmlTags.ItemCategoryId.Tag) == (int)Category.ProjectResource).ToList();
				project.Resources.AddRange(resourceElements.Select(ExtractProjectResource));
			}

			return project;
		}

		/// <summary>
		/// Replaces any previous Declaration with a new one filled from the SaveDeclaration node.
		/// IsEncrypted is copied as raw text, so an absent element gives null. InRegion is built
		/// from all FilterParameterHeader elements under SaveFilter.
		/// </summary>
		public static void GetHeader(XElement saveHeader, ref IciProject project)
		{
			project.Declaration = new ProjectDeclaration();
			var rootNode = saveHeader.Element(PadfxXmlTags.SaveDeclaration.Tag).Element(PadfxXmlTags.DeclarationNode.Tag);
			project.Declaration.IsEncrypted = (string)rootNode.Element(PadfxXmlTags.Encrypted.Tag).Element(PadfxXmlTags.IsEncrypted.Tag);

			project.Declaration.Layouts = ExtractDeclarationLayouts(rootNode);
			project.Declaration.Schemas = ExtractDeclarationSchemas(rootNode);

			var restrictCriterias = saveHeader.Element(PadfxXmlTags.SaveFilter.Tag).Elements(PadfxXmlTags.FilterParameterHeader.Tag).ToList();
			project.InRegion = ExtractRestrictCriteria(restrictCriterias);
		}

		/// <summary>
		/// Numeric fields fall back to 0 when their element is absent and string fields to null;
		/// DeviceId takes the item's id attribute as text. The source-device element must exist,
		/// since its fields are read through it without a null check.
		/// </summary>
		private static IciInstrument ExtractInstrument(XElement instrumentElement)
		{
			var strId = (string)instrumentElement.Attribute(PadfxXmlTags.IdName.XName);
			var instrumentSourceElement = instrumentElement.Element(PadfxXmlTags.InstrumentSourceDirectoryElement.Tag).Element(PadfxXmlTags.InstrumentSourceDevice.Tag);

			var instrument = new IciInstrument
			{
				Guid = (string)instrumentElement.Element(PadfxXmlTags.ItemGuid.Tag),
				InstrumentId = (int?)instrumentElement.Element(PadfxXmlTags.ItemId.Tag) ?? 0,
				Name = (string)instrumentElement.Element(PadfxXmlTags.Name.Tag),
				Comment = (string)instrumentElement.Element(PadfxXmlTags.Comment.Tag),
				Cmd = (string)instrumentSourceElement.Element(PadfxXmlTags.Cmd.Tag),
				Parameter = (string)instrumentSourceElement.Element(PadfxXmlTags.Parameter.Tag),
				MeasurementDeviceId = (int?)instrumentSourceElement.Element(PadfxXmlTags.MeasurementDeviceId.Tag) ?? 0,
				DeviceId = strId,
				RecipeId = (int?)instrumentSourceElement.Element(PadfxXmlTags.RecipeId.Tag) ?? 0,
				ConnectedToModuleSlotDataId = (int?)instrumentSourceElement.Element(PadfxXmlTags.ConnectedToModuleSlotDataId.Tag) ?? 0
			};

			return instrument;
		}

		/// <summary>
		/// Adds one parameter entry per element, then walks the same elements again and awaits
		/// ExtractTestAsync for each in turn, keeping only non-null tests, so tests stay in element
		/// order. The sequence is enumerated twice, which a LINQ to XML query allows.
		/// </summary>
		private static async Task ExtractStructureObjectParametersAsync(IEnumerable<XElement> elements, IciStructureObject structureObject)
		{
			structureObject.Parameters.AddRange(elements.Select(ExtractStructureObjectParameter));

			foreach (var element in elements)
			{
				var test = await ExtractTestAsync(element);
				if (test != null)
				{
					structureObject.Tests.Add(test);
				}
			}
		}

		/// <summary>
		/// Async counterpart of ExtractStructureObject: reads the same attributes and children but
		/// resolves tests through ExtractTestAsync. The returned parent Guid is null for an object
		/// without a ParentGuid attribute.
		/// </summary>
		private static async Task<Tuple<IciStructureObject, string>> ExtractStructureObjectAsync(XElement structureObjectElement)
		{
			var structureObject = new IciStructureObject();

			structureObject.Guid = (string)structureObjectElement.Attribute(PadfxXmlTags.Guid.XName);
			structureObject.StructureObjectId = (int?)structureObjectElement.Attribute(PadfxXmlTags.StructureObjectId.XName) ?? 0;

			var parentGuid = (string)structureObjectElement.Attribute(PadfxXmlTags.ParentGuid.XName);
			structureObject.Name = (string)structureObjectElement.Attribute(PadfxXmlTags.Name.XName);

			var param = structureObjectElement.Elements(PadfxXmlTags.Parameter.Tag);
			await ExtractStructureObjectParametersAsync(param, structureObject);

			var resources = structureObjectElement.Elements(PadfxXmlTags.UsedResource.Tag).Select(ExtractStructureResource);
			structureObject.Resources.AddRange(resources.Where(resource => resource.Name != null));

			structureObject.Comment = (string)structureObjectElement.Elements(PadfxXmlTags.Comment.Tag).FirstOrDefault();

			return Tuple.Create(structureObject, parentGuid);
		}

		/// <summary>
		/// Top-level objects are the pairs whose parent Guid is null; each is added to
		/// project.StructureObjects after its subtree is linked, and a pair whose parent chain
		/// never reaches such a root is never added. Children are matched by case-sensitive string
		/// equality between a pair's parent Guid and another object's Guid. Example: A (no parent),
		/// B (parent A), C (parent B): C has no children, so B's entry is removed from the list; C
		/// is attached to B, B to A, and A is added to the project.
		/// </summary>
		private static void GetStructureObjectHierarchy(ref IciProject project, ref List<Tuple<IciStructureObject, string>> structureObjectTupleList)
		{
			// Alias of the caller's list; the local functions close over it, so their removals are
			// visible to the caller.
			var tupleList = structureObjectTupleList;
			var structureObjectList = tupleList.Where(item => item.Item2 == null);

			// ToList snapshots the lazy root query first, because noChildrenHandling calls
			// RemoveAll on the list, and changing it while the Where query is being enumerated
			// would throw InvalidOperationException.
			foreach (var item in structureObjectList.ToList())
			{
				var children = tupleList.Where(singleItem => singleItem.Item2 != null && singleItem.Item2.Equals(item.Item1.Guid)).ToList();

				if (children.Count > 0)// If we have children, use recursion to dive down through the structure
				{
					childrenHandling(item, children);
					project.StructureObjects.Add(item.Item1);
				}
				else// Otherwise we know that this structure object doesn't have children, and we save it to the project
				{
					noChildrenHandling(item);
					project.StructureObjects.Add(item.Item1);
				}
			}

			// Depth-first: each child's own children are linked before the child list is attached
			// to item, so a node carries its full subtree by the time it joins its parent.
			void childrenHandling(Tuple<IciStructureObject, string> item, List<Tuple<IciStructureObject, string>> children)
			{
				// Iterates a copy of an already materialised list, so removals from tupleList
				// during recursion do not disturb this loop.
				foreach (var child in children.ToList())
				{
					var subChildren = tupleList.Where(singleItem => singleItem.Item2 != null && singleItem.Item2.Equals(child.Item1.Guid)).ToList();

					if (subChildren.Count > 0)
					{
						childrenHandling(child, subChildren);
					}
					else
					{
						noChildrenHandling(child);
					}
				}

				item.Item1.StructureObjects.AddRange(children.Select(childItem => childItem.Item1));
			}

			// For a leaf, removes from the shared list every entry whose own Guid equals the
			// leaf's parent Guid, that is, the leaf's parent; for a root leaf the parent Guid is
			// null, so only entries with a null Guid are removed.
			void noChildrenHandling(Tuple<IciStructureObject, string> tuple)
			{
				tupleList.RemoveAll(item => item.Item1.Guid == tuple.Item2);
			}
		}

		/// <summary>
		/// Throws CrcMismatchException when compilation reports failure, which the code here does
		/// only when the body resource fails to inflate; otherwise returns the project.
		/// </summary>
		public static async Task<IciProject> CompileAsync(IEnumerable<IciProjectResource> resources)
		{
			var (project, isCompiled) = await PadfxTranslator.CompileButNotThrowOnFailAsync(resources);

			if (!isCompiled)
			{
				throw new CrcMismatchException();
			}

			return project;
		}

		/// <summary>
		/// Resources are handled in sequence order and matched by Guid against the header and body
		/// markers; any other resource is ignored. The header resource is plain XML, the body
		/// base64 zlib data. Fields read from a later resource overwrite earlier ones, and
		/// tupleList lives outside the loop, so structure pairs from every body resource accumulate
		/// in one list.
		/// </summary>
		private static async Task<(IciProject, bool)> CompileButNotThrowOnFailAsync(IEnumerable<IciProjectResource> resources)
		{
			var project = new IciProject();

			var tupleList = new List<Tuple<IciStructureObject, string>>();

			// Parse resources
			foreach (var resourceElement in resources)
			{
				using (var memStream = new MemoryStream())
				{
					var saveFile = resourceElement.Content;

					if (resourceElement.Guid.Equals(PadfxXmlTags.FileContentHeader.XName))
					{
						var saveString = new StringBuilder(saveFile);
						PadfxXmlMessageHelper.StandardizeXmlBeforeParsing(ref saveString);
						var saveDoc = XDocument.Parse(saveString.ToString());
						// Element on the document returns the root only when it is named
						// SaveHeader; any other root gives null, and GetHeader then throws
						// NullReferenceException.
						var saveRoot = saveDoc.Element(PadfxXmlTags.SaveHeader.Tag);
						PadfxTranslator.GetHeader(saveRoot, ref project);
					}
					else if (resourceElement.Guid.Equals(PadfxXmlTags.FileContentBody.XName))
					{
						var bytes = Convert.FromBase64String(saveFile);
						var inflatedBytes = await Zlib.InflateToBytesAsync(bytes);

						// Ends compilation at once, returning whatever the project holds so far
						// with the failure flag, which CompileAsync turns into
						// CrcMismatchException.
						if (inflatedBytes == null)
						{
							return (project, isCompiled: false);
						}

						memStream.Write(inflatedBytes, 0, inflatedBytes.Count());
						// Rewinds after writing; without it XDocument.Load would start at the end
						// of the stream and find no root element.
						memStream.Position = 0;

						var doc = XDocument.Load(memStream);

						var root = doc.Element(PadfxXmlTags.SaveBody.Tag);
						var header = root.Element(PadfxXmlTags.Header.Tag);
						var exportHeader = header.Element(PadfxXmlTags.ExportHeader.Tag);
						var exportHeader_CurrentRegionHeader = exportHeader.Element(PadfxXmlTags.HeaderCurrentRegion.Tag);

						project.Creator = (string)exportHeader_CurrentRegionHeader.Element(PadfxXmlTags.RegionOwner.Tag);
						project.AssemblyVersion = (string)exportHeader_CurrentRegionHeader.Element(PadfxXmlTags.RegionAssemblyVersion.Tag);
						// Owner comes from the first Item's first UsedResource rather than the
						// region header, so a body without such a resource throws
						// NullReferenceException here.
						project.Owner = (string)doc.Element(PadfxXmlTags.SaveBody.Tag).Element(PadfxXmlTags.Body.Tag).Element(PadfxXmlTags.ExportBuffer.Tag).Element(PadfxXmlTags.Item.Tag).Element(PadfxXmlTags.UsedResource.Tag).Element(PadfxXmlTags.UsedResourceOwner.Tag);
						project.DatabaseVersion = (string)exportHeader_CurrentRegionHeader.Element(PadfxXmlTags.RegionStorageUnitId.Tag);
						project.LastUsedDataDisplayVersion = (string)exportHeader_CurrentRegionHeader.Element(PadfxXmlTags.RegionLastLayoutType.Tag);
						project.LastSavedDate = (string)exportHeader.Element(PadfxXmlTags.HeaderSaveDate.Tag);

						// An absent status element gives null, which compares unequal, so
						// IsDeleted is true only when the status is present and equals DELETED.
						project.IsDeleted = (uint?)exportHeader_CurrentRegionHeader.Element(PadfxXmlTags.RegionStatus.Tag) == (int)DataModel.BaseDataRow.DataRowStatus.DELETED;

						var body = root.Element(PadfxXmlTags.Body.Tag);
						var exportBuffer = body.Element(PadfxXmlTags.ExportBuffer.Tag);

						var instrumentElements = exportBuffer.Descendants(PadfxXmlTags.Item.Tag).Where(element => (int?)element.Element(PadfxXmlTags.ItemCategoryId.Tag) == (int)Category.Instrument).ToList();
						project.Instruments.AddRange(instrumentElements.Select(ExtractInstrument));

						var structureObjectElements = exportBuffer.Element(PadfxXmlTags.Item.Tag).Descendants(PadfxXmlTags.ItemStructure.Tag).ToList();

						tupleList.AddRange(structureObjectElements.Select(ExtractStructureObject));

						// Runs once per body resource over the list accumulated so far.
						PadfxTranslator.GetStructureObjectHierarchy(ref project, ref tupleList);
					}
				}
			}

			return (project, isCompiled: true);
		}

		/// <summary>
		/// Parameter elements are read twice: into parameter entries and to resolve tests through
		/// ExtractTest, so both follow document order. StructureObjectId is 0 when its attribute is
		/// absent, resources whose Name came back null are dropped, and Comment is the first
		/// Comment child's text or null.
		/// </summary>
		private static Tuple<IciStructureObject, string> ExtractStructureObject(XElement structureObjectElement)
		{
			var structureObject = new IciStructureObject();

			structureObject.Guid = (string)structureObjectElement.Attribute(PadfxXmlTags.Guid.XName);
			structureObject.StructureObjectId = (int?)structureObjectElement.Attribute(PadfxXmlTags.StructureObjectId.XName) ?? 0;

			var parentGuid = (string)structureObjectElement.Attribute(PadfxXmlTags.ParentGuid.XName);
			structureObject.Name = (string)structureObjectElement.Attribute(PadfxXmlTags.Name.XName);

			var parameters = structureObjectElement.Elements(PadfxXmlTags.Parameter.Tag).Select(ExtractStructureObjectParameter);

			structureObject.Parameters.AddRange(parameters);

			var param = structureObjectElement.Elements(PadfxXmlTags.Parameter.Tag);

			foreach (var element in param)
			{
				var test = PadfxTranslator.ExtractTest(element);
				if (test != null)
				{
					structureObject.Tests.Add(test);
				}
			}

			var resources = structureObjectElement.Elements(PadfxXmlTags.UsedResource.Tag).Select(ExtractStructureResource);
			structureObject.Resources.AddRange(resources.Where(resource => resource.Name != null));

			structureObject.Comment = (string)structureObjectElement.Elements(PadfxXmlTags.Comment.Tag).FirstOrDefault();

			return Tuple.Create(structureObject, parentGuid);
		}

		/// <summary>
		/// Only parameters of the inspection value type can produce a test; any other type, or a
		/// missing one, returns null. A primary inspection is built when its id is found and the
		/// value is positive, not int.MaxValue and maps to a predefined value; otherwise the custom
		/// catalogue is tried with the same id. Example: id 7 with value 0 fails value &gt; 0, so a
		/// custom inspection with id 7 is used if one exists.
		/// </summary>
		private static async Task<IciTest> ExtractTestAsync(XElement element)
		{
			string valueType = (string)element.Element(PadfxXmlTags.ParameterValueType.Tag);
			switch (valueType)
			{
				case PadfxXmlTags.ParameterValueTypeInspection:
					// The full catalogue is fetched for every parameter element;
					// ConfigureAwait(false) lets the rest continue without returning to the
					// caller's context.
					var allInspections = await IonSdk.Logic.Ddr.GetAllPrimaryInspectionsAsync().ConfigureAwait(false);
					var idPredefinedInspection = (int?)element.Element(PadfxXmlTags.ParameterId.Tag);
					var predefinedInspectionInfo = allInspections.FirstOrDefault(ct => ct.Id == idPredefinedInspection);
					var value = (int?)element.Element(PadfxXmlTags.ParameterValue.Tag);
					var predefinedValue = predefinedInspectionInfo?.DataTypePredefinedValues.Cast<IMeasurementInspectionDataTypePredefinedValueInfo>().FirstOrDefault(v => v.EnumValue == value);

					if (predefinedInspectionInfo != null && value > 0 && value != int.MaxValue && predefinedValue != null)
					{
						var inspection = IonSdk.CreateIciPredefinedInspection(predefinedInspectionInfo, predefinedValue);
						return inspection;
					}
					else
					{
						var allCustoms = await IonSdk.Logic.Ddr.GetAllCustomInspectionsAsync().ConfigureAwait(false);
						var idCustomInspection = (int?)element.Element(PadfxXmlTags.ParameterId.Tag);
						var customInspectionInfo = allCustoms.FirstOrDefault(ct => ct.Id == idCustomInspection);
						var statusValue = (int?)element.Element(PadfxXmlTags.ParameterValue.Tag);
						var customValue = customInspectionInfo?.DataTypePredefinedValues.Cast<IMeasurementInspectionDataTypePredefinedValueInfo>().FirstOrDefault(i => i.EnumValue == statusValue);

						// customValue may be null here, since only the catalogue entry and the
						// int.MaxValue check are required; a missing value element gives null,
						// which passes that check.
						if (customInspectionInfo != null && statusValue != int.MaxValue)
						{
							var inspection = await IonSdk.CreateIciCustomInspectionAsync(customInspectionInfo, customValue).ConfigureAwait(false);
							return inspection;
						}
					}

					break;

				default:
					break;
			}
			return null;
		}

		/// <summary>
		/// Synchronous counterpart of ExtractTestAsync with looser primary-inspection rules: a
		/// found id and a positive value are enough, so int.MaxValue still builds a primary
		/// inspection, and a value with no matching predefined entry builds one with a null
		/// predefined value.
		/// </summary>
		private static IciTest ExtractTest(XElement element)
		{
			switch ((string)element.Element(PadfxXmlTags.ParameterValueType.Tag))
			{
				case PadfxXmlTags.ParameterValueTypeInspection:
					var allInspections = IonSdk.Logic.Ddr.GetAllPrimaryInspections();

					var inspectionId = (int?)element.Element(PadfxXmlTags.ParameterId.Tag);
					var testVal = (int?)element.Element(PadfxXmlTags.ParameterValue.Tag);

					var inspectionInfo = allInspections.FirstOrDefault(ct => ct.Id == inspectionId);
					var predefinedValue = inspectionInfo?.DataTypePredefinedValues.Cast<IMeasurementInspectionDataTypePredefinedValueInfo>().FirstOrDefault(v => v.EnumValue == testVal);

					if (inspectionInfo != null && testVal > 0)
					{
						var inspection = IonSdk.CreateIciPredefinedInspection(inspectionInfo, predefinedValue);
						return inspection;
					}
					else
					{
						// Reached when the id is not a primary inspection or the value is missing,
						// zero or negative; the custom entry is accepted unless the value is
						// int.MaxValue.
						var allCustoms = IonSdk.Logic.Ddr.GetAllCustomInspections();

						var id = (int?)element.Element(PadfxXmlTags.ParameterId.Tag);
						var val = (int?)element.Element(PadfxXmlTags.ParameterValue.Tag);

						var customInfo = allCustoms.FirstOrDefault(ct => ct.Id == id);
						var customVal = customInfo?.DataTypePredefinedValues.Cast<IMeasurementInspectionDataTypePredefinedValueInfo>().FirstOrDefault(ct => ct.EnumValue == val);

						if (customInfo != null && val != int.MaxValue)
						{
							var inspection = IonSdk.CreateIciCustomInspection(customInfo, customVal);
							return inspection;
						}
					}

					break;

				default:
					break;
			}
			return null;
		}
		#endregion
	}
}
