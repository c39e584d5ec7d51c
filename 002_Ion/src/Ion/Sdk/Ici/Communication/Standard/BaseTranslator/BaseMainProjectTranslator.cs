using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ddr.Models.StructureObjectsModels;
using Ion.Sdk.Framework;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.Helpers;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;
using Serilog;
using Constants = Ion.Sdk.Framework.Constants;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    /// <summary>
    /// Derived classes supply the four abstract hooks below; the rest of the download and upload
    /// pipeline, the type-id table and the CRC checks are handled here for every derived
    /// translator.
    /// </summary>
    internal abstract class BaseMainProjectTranslator : IMainProjectTranslator
    {
        #region Private fields

        /// <summary>
        /// One entry of the embedded type-id table, mapping an instrument object type to a
        /// translated type and back, with optional per-region restrictions that decide between
        /// several entries sharing the same id.
        /// </summary>
        private class BaseObjectIdTranslator
        {
            #region Properties

            public string Name { get; set; }
            public int InstrumentOriginalObjectId { get; set; }
            public int TranslatedObjectId { get; set; }
            /// <summary>
            /// Set only when the XML entry has an UploadTranslatedId element; otherwise it stays
            /// null.
            /// </summary>
            public int? UploadTranslatedId { get; set; }
            /// <summary>
            /// Defaults to true when the XML entry has no Uploadable element; GetMi3102Id ignores
            /// entries where it is false.
            /// </summary>
            public bool IsUploadable { get; set; } = true;
            /// <summary>
            /// An empty list makes the entry lose in the multi-match branch of GetTranslatedId and
            /// GetMi3102Id, because a missing region makes the masked value null.
            /// </summary>
            public List<IntRegionRep> RegionSettings { get; set; } = new List<IntRegionRep>();

            #endregion
        }

        /// <summary>
        /// A master region with a child-region bit mask; an entry applies to the current region
        /// when this mask contains every bit of the current child mask.
        /// </summary>
        public class IntRegionRep
        {
            #region Properties

            public int MasterRegion { get; set; }
            public int ChildRegionMask { get; set; }

            #endregion
        }

        /// <summary>
        /// Mutable state shared through the tree-building recursion. ParentStructureObject works as
        /// a cursor that each recursive call moves down one level, so callers reset it to null
        /// before starting a new path.
        /// </summary>
        private class WorkerObject
        {
            #region Properties

            public List<StructureObjectWithLinks> FinalTreeList { get; set; }
            public StructureObjectWithLinks ParentStructureObject { get; set; }
            /// <summary>
            /// Serial number followed by the structure GuId; it prefixes every GuId generated while
            /// the tree is assembled.
            /// </summary>
            public string InstrumentLead { get; set; }
            public RegionChildMask RegionMask { get; set; }

            #endregion
        }

        /// <summary>
        /// Filled on the first call to GetTranslatedId or GetMi3102Id; the emptiness check is the
        /// only load guard, so the XML is read again on later calls while it yields no entries.
        /// </summary>
        readonly List<BaseObjectIdTranslator> _translatorList = new List<BaseObjectIdTranslator>();

        /// <summary>
        /// Holds the Guids seen during one CheckRulesAndGenerateUploadData run and is null outside
        /// it, so CheckStructureObjectState only works when called from within that run.
        /// </summary>
        private List<string> duplicateCheckList;

        #endregion

        #region Fields

        /// <summary>
        /// One instance serves every CRC check in this class: PV-module lines, raw measurement rows
        /// and simple-object name rows.
        /// </summary>
        protected readonly Crc16 crcCalculator;

        #endregion

        #region Constructors

        protected BaseMainProjectTranslator()
        {
            crcCalculator = new Crc16();
        }

        #endregion

        #region Abstract methods

        /// <summary>
        /// Turns one semicolon-split measurement row into a test; the master region and child mask
        /// let the implementation pick region-specific handling, and problems are added to errors.
        /// </summary>
        protected abstract IciTest TranslateString(string[] dataIn, int? protVer, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors);

        /// <summary>
        /// Combines the measurements of one entry's single tests into one auto-test measurement of
        /// the given type id.
        /// </summary>
        protected abstract IciMeasurement TranslateToAutoTest(List<IciMeasurement> measurements, int autoTestId, RegionChildMask regionChMask);

        /// <summary>
        /// Builds a PV module from one CRC-checked, semicolon-split module line.
        /// </summary>
        protected abstract IciPvModule TranslatePvModuleString(string[] data, IciRegion region);

        /// <summary>
        /// Maps the auto-test status number, passed as text, to a general status.
        /// </summary>
        protected abstract GeneralStatus GetGeneralStatusFromDictionary(string statusValue);

        #endregion

        #region Methods (implementing the interface)

        /// <summary>
        /// Download entry point; any collected error becomes one TranslateException, so a returned
        /// project came through without translate errors.
        /// </summary>
        public IciProject Compile(IEnumerable<IciProjectResource> resources)
        {
            var errors = new List<TranslateError>();
            var project = TranslateDownloadedDataToProject(resources, errors);
            var anyErrors = errors.Any();
            if (anyErrors)
            {
                throw new TranslateException("Errors present", errors);
            }
            return project;
        }

        /// <summary>
        /// Same pattern as Compile for PV-module lists; an absent module-list resource yields an
        /// empty sequence rather than an error.
        /// </summary>
        public IEnumerable<IciPvModule> CompilePvModules(IEnumerable<IciProjectResource> resources)
        {
            var errors = new List<TranslateError>();
            var pvModules = TranslateDownloadedDataToPvModule(resources, errors);
            var anyErrors = errors.Any();
            if (anyErrors)
            {
                throw new TranslateException("Errors present", errors);
            }
            return pvModules;
        }

        /// <summary>
        /// Builds the whole project in three stages: instrument and region from the structure-info
        /// resource, parsed entries into structure objects, then the tree. The structure-info
        /// resource must be present exactly once because of Single, while the measurement-line and
        /// auto-test-header resources are optional.
        /// </summary>
        private IciProject TranslateDownloadedDataToProject(IEnumerable<IciProjectResource> resources, ICollection<TranslateError> errors)
        {
            var resourceList = resources.ToList();
            // Rows of the structure info are split on carriage returns only, so any line feed
            // stays inside the rows handed to InstrumentFactory.
            var data = Encoding.UTF8.GetString(resourceList.Single(x => x.Name == Constants.ProjectStructureInfo).Read())
                .Split(new[] { '\r' });

            var instrument = InstrumentFactory.ParseFromMwhValues(data.ToList());
            var project = new IciProject
            {
                Name = "Loaded from EurotestXe",
                Creator = "File",
                Owner = FileOwnerDecoder.GetFileOwnerFromProfile(instrument.ProfileCode)
            };

            // The profile code chooses the master region and a default child region; the child
            // region may be replaced below when the variant info lists that master region.
            if (instrument.ProfileCode == Constants.MIC_CS1_MIC_DT1201)
            {
                project.InRegion = new IciRegion { RegionId = 7000, ChildRegionId = 1 };
                // The assembly version is recorded only for this profile.
                var version = typeof(Mi3102MainProjectTranslator).Assembly.GetName().Version;
                if (version != null)
                    project.AssemblyVersion = version.ToString();
            }
            else
            {
                // Any other profile code falls through to the last branch, which sets only the
                // master region.
                if (instrument.ProfileCode == Constants.MIC_CI1)
                {
                    project.InRegion = new IciRegion { RegionId = 4000, ChildRegionId = 2 };
                }
                else
                {
                    project.InRegion = new IciRegion { RegionId = 4000 };
                }
            }
            project.Instruments.Add(instrument);

            // Loading Standard Lists
            var ddoMeasurementLines = new List<string>();
            // Both optional resources feed one list, measurement lines first and auto-test headers
            // second; this order decides the running index each parsed entry receives.
            var programmedXml = resourceList.SingleOrDefault(x => x.Name == Constants.DDO_MeasurementLines);
            if (programmedXml != null)
            {
                var dataIn = Encoding.UTF8.GetString(programmedXml.Read());
                ddoMeasurementLines.AddRange(StringSplitExtensions.SplitEntries(dataIn, new[] { Constants.MwhRowDelimiter }));
            }
            var programmedXml2 = resourceList.SingleOrDefault(x => x.Name == Constants.DDO_AutoTestHeaders);
            if (programmedXml2 != null)
            {
                var dataIn = Encoding.UTF8.GetString(programmedXml2.Read());
                ddoMeasurementLines.AddRange(StringSplitExtensions.SplitEntries(dataIn, new[] { Constants.MwhRowDelimiter }));
            }

            // A profile code without variant info stops the download with an exception before any
            // entry is parsed.
            var instrumentInfo = DataDisplayInfos
                .InstrumentVariantInfoList
                .FirstOrDefault(x => x.Code == instrument.ProfileCode);
            if (instrumentInfo == null)
            {
                throw new TranslateException("InstrumentVariantInfo is Null");
            }
            SimpleRegionInfo? regionInfo = null;
            // When the variant lists the chosen master region, the last of its child regions
            // replaces the default ChildRegionId set above; otherwise the default stands.
            if (instrumentInfo.SimpleRegionInfoList.Exists(ct => ct.Id == project.InRegion.RegionId))
            {
                regionInfo = instrumentInfo.SimpleRegionInfoList
                    .First(ct => ct.Id == project.InRegion.RegionId);
            }

            if (regionInfo != null)
            {
                project.InRegion.ChildRegionId = (uint)regionInfo.Value.GetChildRegions().Last();
            }

            // Test all lines
            var dataOutList = new List<StructureObjectWithLinks>();
            var loadedObjStringLines = new List<StructureObjectName>();
            // Running index for measurement entries only; screenCounter counts every entry for the
            // progress output.
            var index = 0;
            var screenCounter = 0;
            // The stopwatches and Debug output only report timing and progress; they do not affect
            // the result.
            var sw = new Stopwatch();
            sw.Start();

            // GetRegionAndMask throws when the region has no child entry with this ChildRegionId,
            // so an unknown combination fails here before parsing starts.
            var regionChMask = GetRegionAndMask(project.InRegion);
            // The instrument language decides the text encoding; every CRC below is computed over
            // the row text encoded with it.
            var encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

            // Each entry from SplitEntries may hold several carriage-return separated rows; the
            // marker at its start decides whether it is a measurement entry, a simple-object name,
            // or ignored.
            foreach (var line in ddoMeasurementLines)
            {
                if (line.StartsWith(Constants.IDM_AutoTestHeader) || line.StartsWith(Constants.IDM_MeasurementRow))
                {
                    var lineWatch = new Stopwatch();
                    lineWatch.Start();
                    Debug.WriteLine("File progress: {0} / {1} - {2}", screenCounter, ddoMeasurementLines.Count, line.Replace("\r", string.Empty));
                    // The index grows only for measurement and auto-test entries; it becomes the
                    // parsed object's Id and so part of each test GuId.
                    var dataError = ParseToStructureObjectWithMeasurements(line, instrument, encoding, index++, regionChMask, out var dataOut);
                    lineWatch.Stop();
                    Debug.WriteLine(string.Format("Line parsed in {0}", lineWatch.Elapsed));
                    // A successful parse is merged so that entries describing the same level path
                    // share one object and their tests end up on a single structure object.
                    if (dataError.Error == TranslateErrors.NoError && dataOut != null)
                    {
                        // V če je nov element dodaj na seznam dataOut drugače izlušči testne vrednosti ven
                        if (!IsTheSameObject(dataOutList, dataOut, out var guid))
                        {
                            // NOT THE SAME OBJECT                        
                            var mainFile = dataOutList.SingleOrDefault(x => x.StructureObject.Guid == dataOut.GuId);
                            // No object with the same level path exists yet; an object with a
                            // matching Guid still takes the tests, otherwise the parsed object is
                            // added as new.
                            if (mainFile != null)
                            {
                                foreach (var test in dataOut.StructureObject.Tests)
                                {
                                    mainFile.StructureObject.Tests.Add(test);
                                }
                            }
                            else
                            {
                                dataOutList.Add(dataOut);
                            }
                        }
                        else
                        {
                            // THE SAME OBJECT
                            var mainFile = dataOutList.Single(x => x.StructureObject.Guid == guid);
                            // Tests of the repeated entry are appended to the object found by
                            // IsTheSameObject; the Single lookup above requires exactly one
                            // collected object with that Guid.
                            foreach (var test in dataOut.StructureObject.Tests)
                            {
                                mainFile.StructureObject.Tests.Add(test);
                            }
                        }
                    }
                    else
                    {
                        // Failed entries are only recorded here; parsing continues so that all
                        // entry errors are reported together.
                        errors.Add(dataError);
                    }
                }
                else if (line.StartsWith(Constants.IDM_OpenSimpleObject) || line.StartsWith(Constants.IDM_SimpleObject))
                {
                    // simple object name
                    var dataError = ParseSimpleObjectName(line, encoding, out var dataOut);
                    if (dataError.Error == TranslateErrors.NoError && dataOut != null)
                    {
                        // Name rows are kept aside and applied to the tree only after all
                        // measurement entries are parsed.
                        loadedObjStringLines.Add(dataOut);
                    }
                    else
                    {
                        errors.Add(dataError);
                    }
                }

                screenCounter++;
            }

            // Any entry error aborts before tree building, so no partial tree is produced.
            if (errors.Any())
            {
                throw new TranslateException("TranslateErrors are present", errors);
            }

            // RegionMask is computed again from the same region, so it equals regionChMask used
            // during parsing.
            var workerObject = new WorkerObject
            {
                FinalTreeList = new List<StructureObjectWithLinks>(),
                ParentStructureObject = null,
                InstrumentLead = instrument.SerialNumber + instrument.StructureGuId,
                RegionMask = GetRegionAndMask(project.InRegion)
            };

            // Tree building mutates workerObject; afterwards its FinalTreeList holds the top-level
            // nodes.
            CreateStructureElementTreeLocal(instrument, workerObject, loadedObjStringLines, dataOutList);

            var isc = new IciStructureObject(0, RandomGenerator.Generate(16, false));
            // Top-level objects are reparented under the container in FinalTreeList order, which
            // RecursivelySortObjects has already sorted by level position.
            foreach (var structureObject in workerObject.FinalTreeList.Select(x => x.StructureObject).ToList())
            {
                structureObject.Parent = isc;
                isc.Children.Add(structureObject);
            }

            // return main object
            project.StructureObjects.Add(isc);
            sw.Stop();
            Console.WriteLine(string.Format("Loaded in {0}", sw.Elapsed));

            return project;
        }

        /// <summary>
        /// PV-module download; a fixed master region is used regardless of profile, and each module
        /// line is CRC-checked before the derived class parses it.
        /// </summary>
        private IEnumerable<IciPvModule> TranslateDownloadedDataToPvModule(IEnumerable<IciProjectResource> resources, ICollection<TranslateError> errors)
        {
            var ciciPvModules = new List<IciPvModule>();
            var resourceList = resources.ToList();
            var data = Encoding.UTF8.GetString(resourceList.Single(x => x.Name == Constants.ProjectStructureInfo).Read())
                .Split(new[] { '\r' });

            var instrument = InstrumentFactory.ParseFromMwhValues(data.ToList());
            var region = new IciRegion { RegionId = 4000 };
            var programmedXml = resourceList.SingleOrDefault(x => x.Name == Constants.DDO_PvModuleList);
            if (programmedXml == null)
            {
                // Without a module-list resource nothing is parsed and no error is raised.
                return ciciPvModules;
            }

            var dataIn = Encoding.UTF8.GetString(programmedXml.Read());
            var trList = StringSplitExtensions.SplitEntries(dataIn, new[] { Constants.MwhRowDelimiter });

            var instrumentInfo = DataDisplayInfos
                .InstrumentVariantInfoList
                .FirstOrDefault(x => x.Code == instrument.ProfileCode);
            if (instrumentInfo == null)
            {
                throw new TranslateException("InstrumentVariantInfo is Null");
            }

            // Child region selection follows the project download: the variant's last child region
            // for this master region, otherwise the region keeps its initial ChildRegionId.
            SimpleRegionInfo? regionInfo = null;
            if (instrumentInfo.SimpleRegionInfoList.Exists(ct => ct.Id == region.RegionId))
            {
                regionInfo = instrumentInfo.SimpleRegionInfoList
                    .First(ct => ct.Id == region.RegionId);
            }

            if (regionInfo != null)
            {
                region.ChildRegionId = (uint)regionInfo.Value.GetChildRegions().Last();
            }
            var regionChMask = GetRegionAndMask(region);
            var encoding = StandardInstrumentCommands.GetEncoding(instrument.Language);

            var lineCount = 0;
            foreach (var line in trList)
            {
                lineCount++;

                // Each line must split into payload and checksum around the control separator; a
                // missing checksum part makes eqList[1] throw, which the catch records as
                // ParsingUnknownException.
                var eq = false;
                try
                {
                    var eqList = Regex.Split(line, Constants.DDO_ControlSeparator);
                    var bytes = encoding.GetBytes(eqList[0]);
                    var crc = crcCalculator.CalculateCrc16(bytes);
                    // The checksum is compared ordinally as text with the CRC of the encoded
                    // payload formatted using the invariant culture.
                    if (string.CompareOrdinal(eqList[1], crc.ToString(Constants.InvariantCulture)) == 0) { eq = true; }

                    if (!eq)
                    {
                        errors.Add(new TranslateError(TranslateErrors.ParsingCrcError));
                        // A CRC mismatch skips the line but lets the remaining lines be checked.
                        continue;
                    }

                    var dataLoaded = eqList[0].Split(new[] { ';' });
                    var meterWm = TranslatePvModuleString(dataLoaded, region);
                    // The 1-based line number becomes the module Guid; failed lines are counted
                    // too, so Guids follow the position in the file.
                    meterWm.Guid = lineCount.ToString();

                    ciciPvModules.Add(meterWm);
                }
                catch (Exception e)
                {
                    errors.Add(new TranslateError(TranslateErrors.ParsingUnknownException, e.Message));
                }
            }

            // All per-line errors are thrown together, so no partial module list is returned.
            if (errors.Any())
            {
                throw new TranslateException("TranslateErrors are present", errors);
            }

            return ciciPvModules;
        }

        /// <summary>
        /// Builds the tree in three passes: name rows create or name nodes, measurement objects
        /// attach their tests, then nodes still without a name get a generated one and every level
        /// is sorted.
        /// </summary>
        private void CreateStructureElementTreeLocal(IciInstrument instrument, WorkerObject wo, List<StructureObjectName> names, List<StructureObjectWithLinks> structureObjects)
        {
            if (names.Any())
            {
                // Ordering by link count places shorter paths first, so a node is created before
                // any deeper path that passes through it.
                var top = names.OrderBy(x => x.Links.Count);

                foreach (var sor in top)
                {
                    // Name rows without any positive level index carry no path and are skipped.
                    var newEntity = !sor.Links.Any();
                    if (!newEntity)
                    {
                        // The recursion moves the cursor down the path, so it is reset to begin
                        // each path at the top level.
                        wo.ParentStructureObject = null;
                        RecursivelyAddObjectNames(0, sor, wo);
                    }
                }
            }

            var finalTreeFromMemory = structureObjects.OrderBy(x => x.Links.Count);
            foreach (var swl in finalTreeFromMemory)
            {
                // Same reset for each measurement object, which again are placed shortest path
                // first.
                wo.ParentStructureObject = null;
                RecursivelyAddStructureObjects(0, swl, wo);
            }

            RecursivelyRenameObjects(InstrumentLanguageInterface.GetLanguageInfo(), wo.FinalTreeList);
            RecursivelySortObjects(wo.FinalTreeList);
        }

        /// <summary>
        /// Walks one name path level by level. At each level the node with this level and position
        /// is looked up among the roots or the current parent's children and created when absent;
        /// the deepest level receives the name. For links at levels 0 and 1 with indexes 2 and 5,
        /// the call at level 0 finds or makes top node 2, moves the cursor to it and recurses to
        /// find or make child 5, which is then named.
        /// </summary>
        private void RecursivelyAddObjectNames(int level, StructureObjectName structureObjectName, WorkerObject wo)
        {
            var newParent = wo.ParentStructureObject == null
                ? wo.FinalTreeList.SingleOrDefault(x => x.Level == level && x.LevelPossiton == structureObjectName.Links[level].LevelIndex)
                : wo.ParentStructureObject.ChildList.SingleOrDefault(x => x.Level == level && x.LevelPossiton == structureObjectName.Links[level].LevelIndex);

            if (newParent == null)
            {
                // New nodes get a GuId that appends the raw level index as plain digits to the
                // parent's GuId, or to the instrument lead at the top level.
                newParent = CreateNewEntity(structureObjectName.Links, level, wo.InstrumentLead, wo.RegionMask);

                var rootElement = wo.ParentStructureObject == null;
                if (rootElement)
                {
                    var s = wo.InstrumentLead + structureObjectName.Links[level].LevelIndex;
                    newParent.SetGuId(s);
                }
                else
                {
                    newParent.SetGuId(wo.ParentStructureObject.GuId + structureObjectName.Links[level].LevelIndex);
                }

                // correction of Standard SO types
                var guiSoType = GetTranslatedId(structureObjectName.Type, wo.RegionMask);
                if (newParent.StructureObject.StructureObjectId != guiSoType) newParent.StructureObject.StructureObjectId = guiSoType;

                var isRoot = wo.ParentStructureObject == null;
                if (isRoot)
                {
                    wo.FinalTreeList.Add(newParent);
                }
                else
                {
                    wo.ParentStructureObject.AddChild(newParent);
                }
            }

            // Only the deepest link carries the name; an OriginalId decoded from the row replaces
            // the generated GuId.
            if (level >= (structureObjectName.Links.Count - 1))
            {
                if (!string.IsNullOrEmpty(structureObjectName.OriginalId)) newParent.SetGuId(structureObjectName.OriginalId);
                newParent.SetStructureObjectName(structureObjectName.Name);
            }
            else
            {
                // Descend one level with the current node as the new cursor.
                wo.ParentStructureObject = newParent;
                RecursivelyAddObjectNames(level + 1, structureObjectName, wo);
            }
        }

        /// <summary>
        /// Places one parsed measurement object on its path. Intermediate levels are looked up or
        /// created as for name paths; at the deepest level below the top the object itself is used,
        /// so it keeps its tests. When a node already sits at that position, the object's tests are
        /// appended to it; otherwise the object is attached as a new child with its parent's GuId.
        /// </summary>
        private void RecursivelyAddStructureObjects(int level, StructureObjectWithLinks structureObjectToBeAddedToTheTree, WorkerObject wo)
        {
            // At the deepest level under a parent the object itself stands in for the lookup, so
            // newParent is not null there and no placeholder is created for it.
            var newParent = wo.ParentStructureObject == null
                ? wo.FinalTreeList.SingleOrDefault(x => x.Level == level && x.LevelPossiton == structureObjectToBeAddedToTheTree.Links[level].LevelIndex)
                : (level < (structureObjectToBeAddedToTheTree.Links.Count - 1)
                    ? wo.ParentStructureObject.ChildList.SingleOrDefault(x => x.Level == level && x.LevelPossiton == structureObjectToBeAddedToTheTree.Links[level].LevelIndex)
                    : structureObjectToBeAddedToTheTree);

            if (newParent == null)
            {
                newParent = CreateNewEntity(structureObjectToBeAddedToTheTree.Links, level, wo.InstrumentLead, wo.RegionMask);

                var rootElement = wo.ParentStructureObject == null;
                // A top-level placeholder goes into the root list; deeper placeholders are linked
                // to the current parent and record its GuId.
                if (rootElement) wo.FinalTreeList.Add(newParent);
                else
                {
                    wo.ParentStructureObject.AddChild(newParent);
                    newParent.ParrentGuId = wo.ParentStructureObject.GuId;
                }
            }

            if (level >= (structureObjectToBeAddedToTheTree.Links.Count - 1))
            {
                var rootElement = wo.ParentStructureObject == null;

                if (rootElement)
                {
                    // At the top level the node found or created above is looked up again and
                    // receives the object's tests, so a top-level object is represented by a node
                    // built from its links rather than by the object itself.
                    var dataOfObject = wo.FinalTreeList.Single(x => x.Level == level && x.LevelPossiton == structureObjectToBeAddedToTheTree.Links[level].LevelIndex);

                    dataOfObject.StructureObject.Tests.AddRange(structureObjectToBeAddedToTheTree.StructureObject.Tests);
                }
                else
                {
                    var dataOfObject = wo.ParentStructureObject.ChildList.SingleOrDefault(x => x.Level == level && x.LevelPossiton == structureObjectToBeAddedToTheTree.Links[level].LevelIndex);
                    if (dataOfObject != null)
                    {
                        // newParent is the object itself here, so its own tests are appended to
                        // the node already at that position.
                        dataOfObject.StructureObject.Tests.AddRange(newParent.StructureObject.Tests);
                    }
                    else
                    {
                        // With no node at that position the object itself becomes the child.
                        wo.ParentStructureObject.AddChild(newParent);
                        newParent.ParrentGuId = wo.ParentStructureObject.GuId;                        
                    }
                }
            }
            else
            {
                // Descend one level with the current node as the new cursor.
                wo.ParentStructureObject = newParent;
                RecursivelyAddStructureObjects(level + 1, structureObjectToBeAddedToTheTree, wo);
            }
        }

        /// <summary>
        /// Maps an instrument object type id to the translated id. A single table match is returned
        /// directly; with several matches the region decides: an entry wins when its mask for the
        /// current master region contains every bit of the current child mask. Entry mask 6 with
        /// child mask 2 gives 6 &amp; 2 = 2, a match, while child mask 3 gives 2, no match. No
        /// table entry, or no region match, throws.
        /// </summary>
        private int GetTranslatedId(int oldIdIn, RegionChildMask chMask)
        {
            if (_translatorList.Count == 0)
            {
                LoadBaseObjectTranslationsFromXml();
            }

            var x = _translatorList.Where(ct => ct.InstrumentOriginalObjectId == oldIdIn).ToList();
            if (x.Count == 0)
            {
                throw new Exception("InstrumentOriginalObjectId Not Found");
            }

            if (x.Count == 1)
            {
                return x[0].TranslatedObjectId;
            }

            foreach (var translator in x)
            {
                var regionRep = translator.RegionSettings.SingleOrDefault(ct => ct.MasterRegion == chMask.Region);
                // A missing region setting makes the result null, which never equals the child
                // mask, so that entry is passed over.
                var resultChildMask = (long?)regionRep?.ChildRegionMask & chMask.ChildMask;
                if (resultChildMask == chMask.ChildMask)
                {
                    return translator.TranslatedObjectId;
                }
            }

            throw new Exception("TODO: OTHER REGIONS");
        }

        /// <summary>
        /// Depth-first with children before their parent; nodes that still have no name after the
        /// name rows get the localized text of their structure type plus their level position, so
        /// text T at position 3 gives "T_3".
        /// </summary>
        private void RecursivelyRenameObjects(Ion.Sdk.Ddr.LanguageInfo langInfo, List<StructureObjectWithLinks> soWithLinks)
        {
            foreach (var structureObjectWithLinks in soWithLinks)
            {
                var hasSubObjs = structureObjectWithLinks.ChildList.Any();

                if (hasSubObjs)
                {
                    RecursivelyRenameObjects(langInfo, structureObjectWithLinks.ChildList);
                }

                if (!string.IsNullOrEmpty(structureObjectWithLinks.GetStructureObjectName())) continue;

                var soInfo = DataDisplayInfos.StructureObjectInfoList
                    .FirstOrDefault(x => x.Id == structureObjectWithLinks.StructureObject.StructureObjectId);
                var translSoType = soInfo.GetText(langInfo);
                structureObjectWithLinks
                    .SetStructureObjectName($"{translSoType}_{structureObjectWithLinks.LevelPossiton}");
            }
        }

        /// <summary>
        /// Sorts each level of the wrapper tree by level position and, alongside, each structure
        /// object's own Children by their stored level position index, so both the wrapper lists
        /// and the model's child lists end up ordered.
        /// </summary>
        private void RecursivelySortObjects(List<StructureObjectWithLinks> soWithLinks)
        {
            soWithLinks.Sort((x, y) => x.LevelPossiton.CompareTo(y.LevelPossiton));
            foreach (var sor in soWithLinks)
            {
                var hasSubObjs = sor.ChildList.Any();

                if (hasSubObjs)
                {
                    RecursivelySortObjects(sor.ChildList);
                }
                sor.StructureObject.Children.Sort((x, y) => x.VintageData.LevelPossitionIndex.CompareTo(y.VintageData.LevelPossitionIndex));
            }
        }

        /// <summary>
        /// Upload entry point: exactly one instrument is required, and any error from rule checking
        /// or line generation throws, so the single resource is returned only when every line was
        /// produced.
        /// </summary>
        public IEnumerable<IciProjectResource> Decompile(IciProject project, RegionChildMask regionChildMask)
        {
            var translateErrors = new List<TranslateError>();

            if (project.Instruments.Count != 1)
            {
                translateErrors.Add(new TranslateError(TranslateErrors.UploadError, "Only 1 instrument version is supported."));
                throw new TranslateException("Decompiler failed", translateErrors);
            }

            var (errors, uploadData) = CheckRulesAndGenerateUploadData(project, regionChildMask);
            translateErrors.AddRange(errors);

            // Upload lines are joined without extra separators because each line already ends with
            // the line separator.
            var data = new List<IciProjectResource>(1)
            {
                new IciProjectResource.Buffer(Constants.DDO_MeasurementLinesAll, "", Encoding.UTF8.GetBytes(string.Join("", uploadData.Select(x => x.UploadLine))))
            };

            if (translateErrors.Any())
            {
                throw new TranslateException("Serialization error - Decompiler error", translateErrors);
            }
            return data;
        }

        /// <summary>
        /// Writes each PV module as one line: the line header, then twelve values in fixed order
        /// separated by the row delimiter, the last one closed by the line separator. The numeric
        /// keys select parameters by id; FormatValueAndUnit keeps a unit letter for prefixed
        /// values, ExtractValueOnly drops units, and the third field is a fixed default.
        /// </summary>
        public IEnumerable<IciProjectResource> DecompilePvModules(IEnumerable<IciPvModule> pvModules)
        {
            var errors = new List<TranslateError>();
            var sb = new StringBuilder();

            foreach (var pvm in pvModules)
            {
                try
                {
                    // An empty value is written as a visible placeholder text instead of an empty
                    // field.
                    var t = ValueOrPlaceholder(pvm.Values.GetParameterValue(463, ""));

                    var t1 = FormatValueAndUnit(pvm.Values.GetParameterValue(33, ""));
                    var t2 = Constants.WM_DefaultValue;

                    var t3 = ExtractValueOnly(pvm.Values.GetParameterValue(38, ""));

                    var sn1 = FormatValueAndUnit(pvm.Values.GetParameterValue(34, ""));
                    var sn2 = FormatValueAndUnit(pvm.Values.GetParameterValue(35, ""));

                    var sn3 = FormatValueAndUnit(pvm.Values.GetParameterValue(37, ""));

                    var d1 = FormatValueAndUnit(pvm.Values.GetParameterValue(36, ""));
                    var d2 = FormatValueAndUnit(pvm.Values.GetParameterValue(39, ""));

                    var d3 = FormatValueAndUnit(pvm.Values.GetParameterValue(40, ""));
                    var d4 = ExtractValueOnly(pvm.Values.GetParameterValue(41, ""));
                    var d5 = FormatValueAndUnit(pvm.Values.GetParameterValue(42, ""));

                    sb.Append(Constants.WM_LineHeader);
                    sb.Append(t + Constants.MwhRowDelimiter);
                    sb.Append(t1 + Constants.MwhRowDelimiter);
                    sb.Append(t2 + Constants.MwhRowDelimiter);
                    sb.Append(t3 + Constants.MwhRowDelimiter);
                    sb.Append(sn1 + Constants.MwhRowDelimiter);
                    sb.Append(sn2 + Constants.MwhRowDelimiter);
                    sb.Append(sn3 + Constants.MwhRowDelimiter);
                    sb.Append(d1 + Constants.MwhRowDelimiter);
                    sb.Append(d2 + Constants.MwhRowDelimiter);
                    sb.Append(d3 + Constants.MwhRowDelimiter);
                    sb.Append(d4 + Constants.MwhRowDelimiter);
                    sb.Append(d5 + Constants.DDO_LineSeparator);
                }
                catch (Exception e)
                {
                    // A failing module is reported and left out; all failures are thrown together
                    // after the loop.
                    errors.Add(new TranslateError(TranslateErrors.ParametersCountMismatch, e));
                }
            }

            if (errors.Any())
            {
                throw new TranslateException("TranslateErrors are present", errors);
            }

            var retData = sb.ToString();
            return new List<IciProjectResource>(1)
            {
                new IciProjectResource.Buffer(Constants.DDO_PvModuleList, "", Encoding.UTF8.GetBytes(retData))
            };
        }

        /// <summary>
        /// Rules test
        /// </summary>
        internal (List<TranslateError> errors, List<VintageUploadSimpleObject> uploadData)
            CheckRulesAndGenerateUploadData(IciProject projectIn, RegionChildMask regionChildMask)
        {
            // Flattens the tree below the first top-level structure object into wrappers with
            // level links, validates each object, and builds one upload line per valid object; any
            // validation error returns before line generation.
            var errors = new List<TranslateError>();
            var uploadData = new List<VintageUploadSimpleObject>();
            var tle = new List<StructureObjectWithLinks>();
            // The duplicate list exists only for the traversal below and is dropped right after
            // it.
            duplicateCheckList = new List<string>();

            if (!projectIn.StructureObjects.Any())
            {
                errors.Add(new TranslateError(TranslateErrors.NoElements));
                return (errors, uploadData);
            }

            // Only the children of StructureObjects[0] are walked; other top-level entries are not
            // uploaded.
            errors.AddRange(RecCreateObjects(projectIn.StructureObjects[0].Children, null, regionChildMask, tle));
            duplicateCheckList.Clear();
            duplicateCheckList = null;

            var anyErrors = errors.Any();
            if (anyErrors)
            {
                return (errors, uploadData);
            }

            foreach (var structureObjectWithLinks in tle)
            {
                // A line carries exactly four level slots, so a deeper path is rejected for that
                // object while the others are still written.
                if (structureObjectWithLinks.Links.Count > 4)
                {
                    errors.Add(new TranslateError(TranslateErrors.UploadError, "WTFBuffer error", "TODO: buffer size is ... " + structureObjectWithLinks.StructureObject.Guid));
                    continue;
                }

                // Output tail with level infos (parent to child) 
                var msg = "";
                var finalStructureObjectId = 0;

                // Line layout: four level slots holding a 1-based index, or "0 0" when the level
                // is absent, then the type id of the deepest present level, the name, and the GuId
                // in hex. Links at levels 0 and 1 with indexes 0 and 2 give "1;3;0 0;0 0;"
                // followed by that type id.
                for (var i = 0; i < 4; i++)
                {
                    var l = structureObjectWithLinks.Links.SingleOrDefault(x => x.Level == i);
                    if (l != null)
                    {
                        msg += $"{l.LevelIndex + 1};";
                        finalStructureObjectId = l.StructureObjectTypeId;
                    }
                    else
                    {
                        msg += "0 0;";
                    }
                }
                msg += finalStructureObjectId + ";";

                var error = TranslateErrors.NoError;
                // A naming-parameter problem marks the object as failed, and its partly built line
                // is kept as the error context.
                try
                {
                    if (structureObjectWithLinks.StructureObject.GetNamingParameter() == null)
                    {
                        error = TranslateErrors.MissingNamingParameterOrValue;
                        msg += "[Missing naming parameter]" + ";";
                    }
                    else
                        msg += $"{(structureObjectWithLinks.StructureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value};";
                }
                catch (Exception)
                {
                    error = TranslateErrors.MissingNamingParameterOrValue;
                    msg += "[Missing naming parameter]" + ";";
                }

                var idlevel = "";
                var guId = structureObjectWithLinks.GuId;
                // Each GuId character becomes its character code as two uppercase hex digits, so
                // "AB" becomes "4142".
                idlevel += string.Join("", guId.Select(c => ((int)c).ToString("X2")).ToArray());

                msg += idlevel;
                msg += Constants.DDO_LineSeparator;

                // Only objects without errors get an upload entry; the caller throws if any error
                // was collected.
                if (error != TranslateErrors.NoError)
                    errors.Add(new TranslateError(error, null, msg));
                else
                    uploadData.Add(new VintageUploadSimpleObject
                    {
                        Name = structureObjectWithLinks.GetStructureObjectName(),
                        GuId = structureObjectWithLinks.GuId,
                        UploadLine = msg
                    });
            }

            return (errors, uploadData);
        }

        /// <summary>
        /// Depth-first pre-order walk that builds one wrapper per supported object. Each wrapper
        /// copies its parent's links and appends its own, with Level set to the number of ancestor
        /// links, LevelIndex to the zero-based position among siblings and the instrument type id.
        /// An object whose type has no uploadable instrument id is reported and skipped together
        /// with its children; state errors are reported, but the object is still listed.
        /// </summary>
        private List<TranslateError> RecCreateObjects(List<IciStructureObject> structureList, StructureObjectWithLinks parrentObject, RegionChildMask chMask, List<StructureObjectWithLinks> targetList)
        {
            var errors = new List<TranslateError>();

            foreach (var soDto in structureList)
            {
                var structureObjDto = new StructureObjectWithLinks(soDto);

                var anyParent = parrentObject != null;
                if (anyParent)
                {
                    structureObjDto.Links.AddRange(parrentObject.Links);
                }

                var miId = GetMi3102Id(soDto.StructureObjectId, chMask);
                if (miId < 0)
                {
                    errors.Add(new TranslateError(TranslateErrors.UploadError, "Unsupported structure object for this instrument", "with GUID: " + soDto.Guid));
                    continue;
                }

                // LevelIndex comes from IndexOf over the full sibling list, so skipped unsupported
                // siblings still occupy their positions.
                var t = new LevelIndexAndType
                {
                    Level = structureObjDto.Links.Count,
                    LevelIndex = structureList.IndexOf(soDto),
                    StructureObjectTypeId = miId
                };
                errors.AddRange(CheckStructureObjectState(soDto));
                structureObjDto.Links.Add(t);
                targetList.Add(structureObjDto);

                var anyChildList = soDto.Children.Any();
                if (anyChildList)
                {
                    errors.AddRange(RecCreateObjects(soDto.Children, structureObjDto, chMask, targetList));
                }
            }

            return errors;
        }

        /// <summary>
        /// Collects every rule violation of one object: empty or repeated Guid, Guid longer than 36
        /// characters, missing or blank naming value, name of 21 characters or more, and structure
        /// type 11. It relies on duplicateCheckList being set up by
        /// CheckRulesAndGenerateUploadData.
        /// </summary>
        private List<TranslateError> CheckStructureObjectState(IciStructureObject structureObject)
        {
            var translateErrors = new List<TranslateError>();

            if (string.IsNullOrEmpty(structureObject.Guid))
            {
                translateErrors.Add(new TranslateError(TranslateErrors.ValueEmpty, $"GuId empty: StructObj: {structureObject.Name}, with GuId: {structureObject.Guid}"));
            }
            else
            {
                // The first occurrence of a Guid is recorded; later objects anywhere in the tree
                // with the same Guid are reported.
                if (duplicateCheckList.Any(x => string.CompareOrdinal(x, structureObject.Guid) == 0))
                {
                    translateErrors.Add(new TranslateError(TranslateErrors.GuIdAlreadyUsed, $"GuId {structureObject.Guid} duplication error"));
                }
                else
                {
                    duplicateCheckList.Add(structureObject.Guid);
                }
            }

            if (structureObject.Guid?.Length > 36)
            {
                translateErrors.Add(new TranslateError(TranslateErrors.GuIdValueToLong, $"GuId Id max length is {36}", "NameId: " + structureObject.Guid));
            }

            if (structureObject.GetNamingParameter() == null)
            {
                translateErrors.Add(new TranslateError(TranslateErrors.MissingNamingParameterOrValue, "Missing parameter", "NameId: " + structureObject.Guid));
            }
            else
            {
                Debug.WriteLine("GetText(): " + (structureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value);
                var soName = (structureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value;
                if (string.IsNullOrEmpty(soName) || string.IsNullOrWhiteSpace(soName))
                {
                    translateErrors.Add(new TranslateError(TranslateErrors.MissingNamingParameterOrValue, "Missing parameter", "NameId: " + structureObject.Guid));
                }
            }

            if ((structureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value.Length >= 21)
            {
                translateErrors.Add(new TranslateError(TranslateErrors.NameValueToLong, $"Value Id max length is {21}", "NameId: " + structureObject.Guid)
                {
                    Context = (structureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value
                });
            }

            if (structureObject.StructureObjectId == 11)
            {
                translateErrors.Add(new TranslateError(TranslateErrors.ObjectNotSupported, "Object is not supported by APPLICATION", "NameId: " + structureObject.Guid)
                {
                    Context = (structureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value
                });
            }

            return translateErrors;
        }

        /// <summary>
        /// Turns each measurement row of one parsed entry into a test; when the entry has an
        /// auto-test result, all of them are replaced by one auto-test built from their single-test
        /// measurements. Every test of the entry gets the same GuId, since all inputs to
        /// CreateMeasurementGuId are fields of the entry itself.
        /// </summary>
        public List<IciTest> TranslateMeasurementLines(EurotestXeObject euroTestXe, int? protVer, IciInstrument instrument, RegionChildMask regionChMask, List<MeasurementTranslateError> errors)
        {
            var testsList = new List<IciTest>();
            foreach (var dataLine in euroTestXe.MeasurementLines)
            {
                // Parse strin array to test and measurement
                var test = TranslateString(dataLine, protVer, regionChMask.Region, regionChMask.ChildMask, errors);
                var isSigle = test is IciSingleTest;

                // Create GUI
                var guid = CreateMeasurementGuId(euroTestXe.MeasurementDateTime, instrument.SerialNumber, euroTestXe.MeasurementGuId, euroTestXe.Id);
                test.Guid = guid;
                test.InstrumentGuid = instrument.Guid;

                if (isSigle)
                {
                    // Set GUI and
                    var sMeasurement = (IciSingleTest)test;
                    // Parameters 0 and 1 carry the GuId and the measurement time in the sortable
                    // "s" pattern (year-month-day, a T, then hours, minutes and seconds).
                    sMeasurement.Measurement.Parameters.Add(
                        new IciBaseParameterWithGeneralValue(0, guid));
                    sMeasurement.Measurement.Parameters.Add(
                        new IciBaseParameterWithGeneralValue(1,
                            euroTestXe.MeasurementDateTime.ToString("s")));
                }

                testsList.Add(test);
            }

            // auto-tests
            if (euroTestXe.Autotest != null)
            {
                // Only single tests contribute measurements to the auto-test.
                var testList = testsList.Where(ct => ct is IciSingleTest).ToList();
                var measGroup = new List<IciMeasurement>();
                foreach (IciTest iciTest in testList)
                {
                    measGroup.Add(((IciSingleTest)iciTest).Measurement);
                }

                var atMeasurement =
                    TranslateToAutoTest(measGroup, euroTestXe.Autotest.AutotestTypeId, regionChMask);

                string guid = CreateMeasurementGuId(euroTestXe.MeasurementDateTime, instrument.SerialNumber, euroTestXe.MeasurementGuId, euroTestXe.Id);
                atMeasurement.Guid = guid;
                atMeasurement.Parameters.Add(new IciBaseParameterWithGeneralValue(0, guid));
                atMeasurement.Parameters.Add(new IciBaseParameterWithGeneralValue(1,
                    euroTestXe.MeasurementDateTime.ToString("s")));
                atMeasurement.Status = GetGeneralStatusFromDictionary(euroTestXe.Autotest.AutotestStatus
                    .ToString());
                atMeasurement.InstrumentGuids = new List<string> { instrument.Guid };
                // The individual tests are dropped; the entry returns just the auto-test wrapped
                // in a single test.
                testsList.Clear();
                testsList.Add(new IciSingleTest(atMeasurement));
            }

            return testsList;
        }

        /// <summary>
        /// Parses one measurement entry into a wrapper whose structure object carries its tests,
        /// with level and position taken from the last level entry of the raw data. Any exception,
        /// including one from an entry without positive level indexes, is returned as
        /// ParsingUnknownException instead of being thrown.
        /// </summary>
        private TranslateError ParseToStructureObjectWithMeasurements(string data, IciInstrument instrument, Encoding encoding, int index, RegionChildMask regionChMask, out StructureObjectWithLinks structureObjectWithLinks)
        {
            structureObjectWithLinks = null;
            var error = new TranslateError(TranslateErrors.NoError);
            if (string.IsNullOrEmpty(data))
            {
                error = new TranslateError(TranslateErrors.EmptyLine);
            }
            else
            {
                // Outer line breaks are removed; inner carriage returns still separate the rows
                // for TranslateRawData.
                data = data.Trim('\r', '\n');

                try
                {
                    TranslateErrors t;
                    t = TranslateRawData(data, encoding, out var expanded, false);
                    Debug.WriteLine("TranslateRawData(): {0}", t.ToString());

                    if (t != TranslateErrors.NoError)
                    {
                        error = new TranslateError(t);
                    }
                    else
                    {
                        var errorList = new List<MeasurementTranslateError>();

                        // The running index becomes the entry Id, which enters each test GuId.
                        expanded.Id = index;

                        structureObjectWithLinks = new StructureObjectWithLinks
                        {
                            StructureObject = ParseToStructureObject(expanded, instrument, regionChMask)
                        };

                        // update (can be different from LinksCount)
                        structureObjectWithLinks.Level = expanded.IndexLevelsAndTypes[expanded.IndexLevelsAndTypes.Count - 1].Level;
                        structureObjectWithLinks.LevelPossiton = expanded.IndexLevelsAndTypes[expanded.IndexLevelsAndTypes.Count - 1].LevelIndex;
                        structureObjectWithLinks.Links.AddRange(expanded.IndexLevelsAndTypes);

                        // The protocol version passed to the derived translator is fixed at 3 on
                        // this path.
                        var hasTests = TranslateMeasurementLines(expanded, new int?(3), instrument, regionChMask, errorList).Cast<IciTest>();
                        structureObjectWithLinks.StructureObject.Tests.AddRange(hasTests);

                        error = new TranslateError(TranslateErrors.NoError);
                    }
                }
                catch (Exception e)
                {
                    error = new TranslateError(TranslateErrors.ParsingUnknownException, e, e.Message);
                    Debug.WriteLine($"{e} {e.InnerException}");
                }
            }
            return error;
        }

        /// <summary>
        /// Splits an entry into rows, checks each row's CRC when it contains a control separator
        /// (unless skipCrc is set), and fills the result according to the row's first semicolon
        /// field. A CRC mismatch returns at once, leaving the object partly filled; rows with an
        /// unknown marker are ignored.
        /// </summary>
        public TranslateErrors TranslateRawData(string data, Encoding encoding, out EurotestXeObject euroTestXe, bool skipCrc = false)
        {
            euroTestXe = new EurotestXeObject();
            var arr = data.Split(new[] { '\r' });
            euroTestXe.OriginalStringChunk = data;

            // Offset that makes the level pairs of header and level rows start at field 2,
            // skipping the field after the marker.
            var autoTestHeadersRelativeIndex = 1;
            for (var i = 0; i < arr.Length; i++)
            {
                var temp = arr[i];
                var strings = temp.Trim('\r', '\n');
                var data2 = strings.Split(new[] { ';' });

                if (strings.Contains(Constants.MwhControlSeparator) && !skipCrc)
                {
                    var eqList = Regex.Split(strings, Constants.MwhControlSeparator);
                    var bytes = encoding.GetBytes(eqList[0]);
                    var crc = crcCalculator.CalculateCrc16(bytes);
                    var eq = string.CompareOrdinal(eqList[1], crc.ToString(Constants.InvariantCulture)) == 0;

                    if (!eq)
                    {
                        return TranslateErrors.ParsingCrcError;
                    }
                }

                switch (data2[0])
                {
                    case Constants.IDM_AutoTestResult:
                        euroTestXe.Autotest = new EurotestXeAutotestObject();
                        // Status and type are read only when the row has enough fields; otherwise
                        // they keep their defaults.
                        euroTestXe.Autotest.NumberOfMeasurementsInAutoTest = Convert.ToInt32(data2[1]);
                        if (data2.Length >= 4)
                        {
                            euroTestXe.Autotest.AutotestStatus = Convert.ToInt32(data2[2]);
                        }
                        if (data2.Length >= 5)
                        {
                            euroTestXe.Autotest.AutotestTypeId = Convert.ToInt32(data2[3]);
                        }
                        break;
                    case Constants.IDM_AutoTestHeader:
                    case Constants.IDM_AutoTestLevels:
                        // Four level pairs of index and type: pair j sits in fields 2+2j and 3+2j,
                        // so level 0 uses fields 2 and 3 and level 3 uses fields 8 and 9. Only
                        // positive indexes are kept, so absent levels leave no entry.
                        for (var j = 0; j < 4; j++)
                        {
                            var l = new LevelIndexAndType();
                            l.Level = j;
                            l.LevelIndex = Convert.ToInt32(data2[1 + autoTestHeadersRelativeIndex + j * 2]);
                            l.StructureObjectTypeId = Convert.ToInt32(data2[1 + autoTestHeadersRelativeIndex + j * 2 + 1]);
                            var hasLevelIndex = l.LevelIndex > 0;
                            if (hasLevelIndex)
                            {
                                euroTestXe.IndexLevelsAndTypes.Add(l);
                            }
                        }

                        euroTestXe.OriginalStringLine = strings;
                        break;
                    case Constants.IDM_SimpleObject:
                        // The date comes from fields 1 to 3 and the time from fields 4 to 6, each
                        // joined with hyphens; a value that does not match its format falls back
                        // to the fixed default DateTime, and only the date part of one and the
                        // time part of the other are combined.
                        var date = $"{data2[1]}-{data2[2]}-{data2[3]}";
                        var time = $"{data2[4]}-{data2[5]}-{(data2.Length > 7 ? data2[6] : "0")}";
                        if (!DateTime.TryParseExact(date, Constants.DateFullFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt)) dt = new DateTime(1800, 1, 1);
                        if (!DateTime.TryParseExact(time, Constants.TimeFullFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var tm)) tm = new DateTime(1800, 1, 1);

                        euroTestXe.MeasurementDateTime = new DateTime(dt.Year, dt.Month, dt.Day, tm.Hour, tm.Minute, tm.Second);

                        // Field 7 is taken as the measurement GuId unless it begins with the
                        // PAR_MeasurementGuId prefix.
                        var hasMeasGuId = (data2.Length > 7 && !data2[7].StartsWith(Constants.PAR_MeasurementGuId));
                        if (hasMeasGuId)
                        {
                            euroTestXe.MeasurementGuId = data2[7];
                        }

                        break;
                    case Constants.IDM_OpenSimpleObject:
                        // Fields 1, 2 and 3 are used as day, month and year.
                        euroTestXe.ReTestDateTime = new DateTime(Convert.ToInt32(data2[3]), Convert.ToInt32(data2[2]), Convert.ToInt32(data2[1]));
                        break;
                    case Constants.IDM_MeasurementRow:
                        euroTestXe.MeasurementLines.Add(data2);
                        break;
                    default:
                        break;
                }
            }

            return TranslateErrors.NoError;
        }

        /// <summary>
        /// Creates the structure object of a parsed entry: its type is the translated type of the
        /// last level entry, and its Guid is built by CreateIdLevel over the level path up to that
        /// entry's level.
        /// </summary>
        private IciStructureObject ParseToStructureObject(EurotestXeObject eurotestXe, IciInstrument instrument, RegionChildMask regionChMask)
        {
            IciStructureObject newObject;
            if (eurotestXe == null)
            {
                newObject = null;
            }
            else
            {
                var maxLevel = eurotestXe.IndexLevelsAndTypes.Last();
                newObject = new IciStructureObject
                {
                    StructureObjectId = GetTranslatedId(maxLevel.StructureObjectTypeId, regionChMask),
                    Guid = CreateIdLevel(instrument.SerialNumber + instrument.StructureGuId, eurotestXe.IndexLevelsAndTypes,
                        maxLevel.Level)
                };
            }

            return newObject;
        }

        /// <summary>
        /// Appends each level index as three zero-padded digits in level order and stops after
        /// level + 1 entries; lead "SN", indexes 1, 2, 3 and level 1 give "SN001002".
        /// </summary>
        private static string CreateIdLevel(string instrumentLead, IEnumerable<LevelIndexAndType> indexAndTypes, int level)
        {
            var ret = "";
            var lvlCounter = 0;

            foreach (var c in indexAndTypes.OrderBy(x => x.Level))
            {
                ret += c.LevelIndex.ToString("D3");
                if (lvlCounter >= level)
                {
                    break;
                }
                lvlCounter++;
            }
            var t = instrumentLead + ret;
            return t;
        }

        /// <summary>
        /// Finds an earlier object with the same path: the same number of links and, for every link
        /// of the candidate, a link in the new object with equal level, index and type. The first
        /// match's Guid is returned; with no match the Guid is empty and the result false.
        /// </summary>
        private static bool IsTheSameObject(IEnumerable<StructureObjectWithLinks> existingObjects, StructureObjectWithLinks objectIn, out string selGui)
        {
            var allCorrectLinkCount = existingObjects.Where(x => x.Links.Count == objectIn.Links.Count);

            selGui = string.Empty;
            var retValue = false;
            foreach (var en in allCorrectLinkCount)
            {
                var linkEnd = true;
                foreach (var t in en.Links)
                {
                    var linkAtLevel = objectIn.Links.SingleOrDefault(x => x.Level == t.Level && x.LevelIndex == t.LevelIndex && x.StructureObjectTypeId == t.StructureObjectTypeId);

                    var isEmpty = linkAtLevel == null;
                    if (isEmpty)
                    {
                        linkEnd = false;
                    }
                }

                if (!linkEnd) continue;

                // match equal structureobject 
                selGui = en.StructureObject.Guid;
                retValue = true;
                break;
            }

            return retValue;
        }

        /// <summary>
        /// Parses a simple-object name row: a CRC check when a control separator is present, then
        /// four level indexes in fields 2 to 5, the type in field 6, the name in field 7 and an
        /// optional hex-coded original id in field 8. A row with another marker returns an empty
        /// name object without error.
        /// </summary>
        private TranslateError ParseSimpleObjectName(string data, Encoding encoding, out StructureObjectName returnedData)
        {
            returnedData = null;
            var maxObjLevel = 4;
            var shiftParams = 1;

            var dataIn = data;
            if (string.IsNullOrEmpty(dataIn))
            {
                return new TranslateError(TranslateErrors.EmptyLine);
            }

            dataIn = dataIn.Trim('\r', '\n');
            var parts = dataIn.Split(new[] { ';' });
            var containsCrc = dataIn.Contains(Constants.MwhControlSeparator);
            if (containsCrc)
            {
                var dataIn2 = Regex.Split(dataIn, Constants.MwhControlSeparator);
                var bytesArg = encoding.GetBytes(dataIn2[0]);

                var crc = crcCalculator.CalculateCrc16(bytesArg);
                var hex = crc.ToString(Constants.InvariantCulture);

                var crcEq = string.CompareOrdinal(dataIn2[1], hex) == 0;
                if (!crcEq)
                {
                    return new TranslateError(TranslateErrors.ParsingCrcError);
                }
            }

            var newStructureObjectName = new StructureObjectName();
            if ((parts[0] == Constants.IDM_OpenSimpleObject) || (parts[0] == Constants.IDM_SimpleObject))
            {
                for (var j = 0; j < maxObjLevel; j++)
                {
                    var l = new LevelIndexAndType
                    {
                        Level = j,
                        LevelIndex = Convert.ToInt32(parts[1 + shiftParams + j]),
                        StructureObjectTypeId = -1
                    };
                    var hasLevelIndex = l.LevelIndex > 0;
                    if (hasLevelIndex)
                    {
                        newStructureObjectName.Links.Add(l);
                    }
                }

                // Intermediate links keep type -1; only the deepest kept link receives the row
                // type below, so at least one level index must be positive.
                newStructureObjectName.Type = Convert.ToInt32(parts[1 + shiftParams + maxObjLevel]);
                newStructureObjectName.Name = parts[1 + shiftParams + maxObjLevel + 1];

                // ADD FINAL LINK TYPE (PARENT)
                newStructureObjectName.Links[newStructureObjectName.Links.Count - 1].StructureObjectTypeId = newStructureObjectName.Type;

                var anyOtherData = Enumerable.Count(parts) > 1 + shiftParams + maxObjLevel + 2;
                if (anyOtherData)
                {
                    var builder = new StringBuilder();
                    var hexc = parts[1 + shiftParams + maxObjLevel + 2];
                    // The original id is read two hex digits at a time, each pair becoming one
                    // character, and every "=" is removed from the result.
                    for (var i = 0; i < hexc.Length; i += 2)
                    {
                        var hexChar = hexc.Substring(i, 2);
                        var ch = Convert.ToChar(Convert.ToUInt32(hexChar, 16));
                        builder.Append(ch);
                    }

                    newStructureObjectName.OriginalId = builder.ToString().Replace("=", string.Empty);
                }

                newStructureObjectName.OriginalStringLine = dataIn;
            }

            returnedData = newStructureObjectName;
            return new TranslateError(TranslateErrors.NoError);
        }

        /// <summary>
        /// Builds the region and child-mask pair from the child-region entry with this master
        /// region and ChildRegionId; Single throws when there is no such entry or more than one.
        /// </summary>
        private RegionChildMask GetRegionAndMask(IciRegion iciRegion)
        {
            var ret = DataDisplayInfos.RegionInfoList.Where(ct => ct.MasterRegionInfoId == iciRegion.RegionId)
                .ToList();
            var chdInfo = ret.Single(ct => ct.Id == iciRegion.ChildRegionId);
            var chRegMask =
                new RegionChildMask((int)iciRegion.RegionId, (long)chdInfo.MaskValue);
            return chRegMask;
        }

        /// <summary>
        /// Makes a placeholder node for the link at position index: it copies links 0 to index,
        /// takes the translated type of that link, and gets a Guid from CreateIdLevel up to that
        /// link's level.
        /// </summary>
        private StructureObjectWithLinks CreateNewEntity(List<LevelIndexAndType> indexAndTypes, int index, string instrumentLead, RegionChildMask regionChMask)
        {
            var indexAndType = indexAndTypes[index];
            var newParent = new StructureObjectWithLinks
            {
                Level = indexAndType.Level,
                LevelPossiton = indexAndType.LevelIndex,
                StructureObject = new IciStructureObject
                {
                    StructureObjectId = GetTranslatedId(indexAndType.StructureObjectTypeId, regionChMask)
                },
                Links = new List<LevelIndexAndType>()
            };
            for (var i = 0; i <= index; i++)
            {
                newParent.Links.Add(indexAndTypes[i]);
            }
            newParent.StructureObject.Guid = CreateIdLevel(instrumentLead, indexAndTypes, indexAndType.Level);

            return newParent;
        }

        /// <summary>
        /// Reverse of GetTranslatedId for uploads: only uploadable entries count, and -1 means the
        /// type has no instrument id, which RecCreateObjects reports as unsupported. Among several
        /// matches the region is chosen with the same mask rule, and no region match throws.
        /// </summary>
        private int GetMi3102Id(int newId, RegionChildMask regionChMask)
        {
            if (_translatorList.Count == 0)
            {
                LoadBaseObjectTranslationsFromXml();
            }

            var x = _translatorList.Where(ct => ct.TranslatedObjectId == newId).ToList();
            x = x.Where(ct => ct.IsUploadable).ToList();
            if (x.Count == 0)
            {
                return -1;
            }

            if (x.Count == 1)
            {
                return x[0].InstrumentOriginalObjectId;
            }

            foreach (var translator in x)
            {
                var regionRep = translator.RegionSettings.SingleOrDefault(ct => ct.MasterRegion == regionChMask.Region);
                var resultChildMask = (long?)regionRep?.ChildRegionMask & regionChMask.ChildMask;
                if (resultChildMask == regionChMask.ChildMask)
                {
                    return translator.InstrumentOriginalObjectId;
                }
            }

            throw new Exception("TODO: OTHER REGIONS");
        }

        /// <summary>
        /// Reads each FILE element into a table entry: description name, instrument type and
        /// translated type are required, while Uploadable, RegionMask and UploadTranslatedId are
        /// optional.
        /// </summary>
        private void LoadBaseObjectTranslationsFromXml()
        {
            var xDoc = EmbeddedXmlLoader.LoadEmbeddedXml(ResourceFilesHelper.cismain_IizTranslation);
            var nodes = xDoc.Elements("FILE");

            foreach(var node in nodes)
            {
                var bit = new BaseObjectIdTranslator
                {
                    Name = node.Element("DescName").Value,
                    InstrumentOriginalObjectId = Convert.ToInt32(node.Element("InstrumentType").Value),
                    TranslatedObjectId = Convert.ToInt32(node.Element("EurotestXeType").Value),
                };

                var anyIsUploadable = !StringExtenders.IsObjNullOrEmpty(node.Element("Uploadable"));
                if (anyIsUploadable)
                {
                    bit.IsUploadable = Convert.ToBoolean(node.Element("Uploadable").Value);
                }

                var anyRegionSettings = !StringExtenders.IsObjNullOrEmpty(node.Element("RegionMask"));
                if (anyRegionSettings)
                {
                    // parse region settings
                    var regList = node.Element("RegionMask").Attribute("Region").Value.Split(new[] { ';' });

                    foreach (var s1 in regList)
                    {
                        var ints = s1.Split(new[] { ':' });
                        bit.RegionSettings.Add(new IntRegionRep
                        {
                            MasterRegion = Convert.ToInt32(ints[0]),
                            ChildRegionMask = Convert.ToInt32(ints[1])
                        });
                    }
                }

                var anyUpload = !StringExtenders.IsObjNullOrEmpty(node.Element("UploadTranslatedId"));
                if (anyUpload)
                {
                    bit.UploadTranslatedId = Convert.ToInt32(node.Element("UploadTranslatedId")?.Value);
                }

                _translatorList.Add(bit);
            }
        }

        /// <summary>
        /// Fills the GuId format with the year, month, day, hour, minute and second of the
        /// measurement time, the measurement GuId, the entry id and the serial, as format arguments
        /// 0 to 8 in that order.
        /// </summary>
        public static string CreateMeasurementGuId(DateTime measurementDtm, string serial, string measGuId, int id)
        {
            var guid = string.Format(Constants.PAR_MeasurementGuIdFormat,
                measurementDtm.Year,
                measurementDtm.Month,
                measurementDtm.Day,
                measurementDtm.Hour,
                measurementDtm.Minute,
                measurementDtm.Second,
                measGuId,
                id,
                serial);
            return guid;
        }

        internal static string ValueOrPlaceholder(string value)
            => string.IsNullOrEmpty(value) ? "[empty string]" : value;

        /// <summary>
        /// Returns the value alone unless the raw text starts with 1, 2, 3 or *, in which case the
        /// first character of the unit is appended.
        /// </summary>
        internal static string FormatValueAndUnit(string text)
        {
            var (value, unit) = ValueAndUnitHandler.GetValueAndUnit(text);
            var hasIndividualResults = new[] { '1', '2', '3', '*' }.Any(prefix => text.StartsWith(prefix.ToString()));

            if (!hasIndividualResults)
            {
                return value;
            }

            return value + unit[0];
        }

        /// <summary>
        /// Keeps the value part and drops the unit.
        /// </summary>
        internal static string ExtractValueOnly(string text)
        {
            var (value, _) = ValueAndUnitHandler.GetValueAndUnit(text);
            return value;
        }

        #endregion
    }
}
