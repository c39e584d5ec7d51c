/*
 * Converts a project tree to and from the instrument's semicolon-separated line format. On upload,
 * the single-instrument project's structure tree is flattened into one line per object. Each line
 * carries one-based indexes for three levels, the object type, a name and the hex-encoded GuId,
 * and the lines go into a "names" buffer. On download, the "instrumentData", "results" and "names"
 * resources are read and CRC-checked where a line carries ";!". Measurement blocks and name lines
 * become linked objects, which ConnectParents, ConnectParentsNames and
 * OrderStructureObjectsChildLists assemble under one generated root object. Problems on either
 * path are collected as TranslateError values and thrown together in one TranslateException.
 */
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.Helpers;
using Ion.Sdk.Ipp;
using Ion.Sdk.Ici.Communication.Standard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ion.Sdk.Ici.Communication.Standard.MI3295.Translator
{
    /// <summary>
    /// Holds per-call state in fields: the CRC calculator, the duplicate-GuId list and the id map.
    /// One instance should not run two translations at the same time.
    /// </summary>
    internal class Mi3295MainProjectTranslator
    {
        /// <summary>
        /// Created anew at the start of every download translation. TranslateRawData and
        /// ParseSimpleObjectName use it, so they can only run after
        /// TranslateDownloadedDataToProject has set it.
        /// </summary>
        private Crc16 _crcCalculator;

        #region Decompile

        /// <summary>
        /// Checks the project against the instrument's limits and returns a single "names" buffer
        /// made of every generated line concatenated. Any rule failure throws a TranslateException
        /// carrying all collected errors instead of returning a partial buffer.
        /// </summary>
        public IEnumerable<IciProjectResource> Decompile(IciProject project)
        {
            var errors = new List<TranslateError>();

            //Currnetly - not support more than one object
            if (project.Instruments.Count != 1)
            {
                // A project with zero or several instruments is rejected before any structure
                // object is visited.
                errors.Add(new TranslateError(TranslateErrors.UploadError, "Instruments structure must contain one instrument!"));
                throw new TranslateException("Errors while uploading the project!", errors);
            }

            // Fills errors as a side effect; when errors is not empty, the returned list is empty.
            var dataToUpload = ChechRulesAndGenerateUploadData(project, errors);

            // When the rules fail the collected errors are thrown to the caller; the throw further
            // down can only be reached with an empty error list.
            if (errors.Any())
                throw new TranslateException("Errors while uploading the project!", errors);

            // The lines already end in "\r", so joining them with an empty separator keeps one
            // record per line in the UTF-8 buffer.
            var resources = new List<IciProjectResource>
            {
                new IciProjectResource.Buffer("names","",Encoding.UTF8.GetBytes(string.Join(string.Empty,dataToUpload)))
            };


            if (errors.Any())
                throw new TranslateException("Errors while uploading the project!", errors);

            return resources;
        }

        /// <summary>
        /// Non-null only while ChechRulesAndGenerateUploadData runs, so CheckStructureObjectState
        /// may be called only from inside that window.
        /// </summary>
        private List<string> _duplicateCheckList;
        /// <summary>
        /// Flattens the tree first and checks every object before writing any line. When a check
        /// fails, an empty list comes back and the errors list holds the reasons. Otherwise each
        /// object becomes one line of the form "L0;L1;L2;type;name;hexGuid\r".
        /// </summary>
        private IEnumerable<string> ChechRulesAndGenerateUploadData(IciProject projectIn, List<TranslateError> errors)
        {
            var linesForUpload = new List<string>();

            var structureList = new List<StructureObjectWithLinks>();

            // A fresh list per call, so duplicates are only detected within one project.
            _duplicateCheckList = new List<string>();

            // The top-level call passes no parent, so those objects start with an empty link path.
            RecCreateObjects(projectIn.StructureObjects, null, structureList, errors);

            // Cleared and dropped here so a later call to CheckStructureObjectState outside this
            // method would fail instead of matching stale GuIds.
            _duplicateCheckList.Clear();
            _duplicateCheckList = null;

            if (errors.Any())
                return new List<string>();

            foreach (var swl in structureList)
            {
                // A path of more than three links has no field to go in. The object is reported
                // and skipped, and the other lines are still built.
                if (swl.Links.Count > 3)
                {
                    errors.Add(new TranslateError(TranslateErrors.UploadError, "Only 3 levels deep tree allowed!",
                        "GuId:" + swl.StructureObject.Guid));
                    continue;
                }

                var line = "";
                var objTypeId = 0;
                // Keeps the same per-level numbers as text so GetName can turn one of them into a
                // default name.
                var lineValues = new string[3];

                // Writes the three level fields in order. For an object two levels deep at sibling
                // positions 1 then 0, the fields are "2;1;0;": each index is shifted to one-based,
                // and a missing level becomes 0.
                for (var i = 0; i < 3; i++)
                {
                    // SingleOrDefault throws if two links share a level. RecCreateObjects gives
                    // each level one link, so at most one matches.
                    var l = swl.Links.SingleOrDefault(x => x.Level == i);
                    if (l != null)
                    {
                        // The +1 keeps zero free to mean "no object at this level". The download
                        // parsers rely on this, since they drop any index of 0.
                        line += (l.LevelIndex + 1) + ";";
                        // Overwritten on each present level, so the type written is the one of the
                        // deepest link in the path.
                        objTypeId = l.StructureObjectTypeId;
                        lineValues[i] = (l.LevelIndex + 1).ToString();
                    }
                    else
                    {
                        line += "0" + ";";
                        lineValues[i] = "0";
                    }
                }

                // Appended after the three level fields, so the type is field 4 of the line.
                line += objTypeId + ";";

                try
                {
                    // With no naming parameter, the name comes from GetName for the known type
                    // ids. Otherwise it is the parameter's value, and that value becomes empty if
                    // the parameter is not an IciBaseParameterWithGeneralValue.
                    if (swl.StructureObject.GetNamingParameter() == null)
                    {
                        line += GetName(swl.StructureObject.StructureObjectId, lineValues) + ";";
                    }
                    else
                    {
                        line += (swl.StructureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value +
                                ";";
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading the name still yields a complete line, with this
                    // fixed text in the name field.
                    line += "NAMING_MISSING" + ";";
                }
                Console.WriteLine("GUID:" + swl.GuId);

                // Each character is written as its code in upper-case hex, for example "ab"
                // becomes "6162". ParseSimpleObjectName reads this back two digits at a time.
                line += string.Join("", swl.GuId.Select(c => ((int)c).ToString("X2")));

                // A single carriage return ends each record, and the joined buffer has no other
                // separator.
                line += "\r";

                linesForUpload.Add(line);
            }

            return linesForUpload;
        }

        /// <summary>
        /// Builds a default name from the level value that matches the id, for example id 121 with
        /// lineValues {"2","5","0"} gives "Object 005". Ids other than the three listed return
        /// null, which adds nothing to the line before its ";".
        /// </summary>
        private string GetName(int id, string[] lineValues)
        {
            switch (id)
            {
                case 36:
                    return "Project " + int.Parse(lineValues[0]).ToString("D3");
                case 121:
                    return "Object " + int.Parse(lineValues[1]).ToString("D3");
                case 122:
                    return "Test point " + int.Parse(lineValues[2]).ToString("D3");
            }

            return null;
        }

        /// <summary>
        /// Gives the same labels as the overload above, but from a position passed in directly, for
        /// example 122 and 7 give "Test point 007".
        /// </summary>
        private string GetName(int id, int possition)
        {
            switch (id)
            {
                case 36:
                    return "Project " + possition.ToString("D3");
                case 121:
                    return "Object " + possition.ToString("D3");
                case 122:
                    return "Test point " + possition.ToString("D3");
            }

            return null;
        }

        /// <summary>
        /// Walks the tree depth-first and appends every object to targetList, with each parent
        /// listed before its children. Each entry's Links holds a copy of its parent's path plus
        /// one new link for itself.
        /// </summary>
        private void RecCreateObjects(List<IciStructureObject> structureList, StructureObjectWithLinks parrentObject,
            ICollection<StructureObjectWithLinks> targetList,List<TranslateError> errors)
        {
            foreach (var str in structureList)
            {
                var objLinked = new StructureObjectWithLinks(str);

                if (parrentObject != null)
                    objLinked.Links.AddRange(parrentObject.Links);

                // Maps a project type id back to the instrument's id through the reverse of
                // _dictId. Ids that are not in the map pass through unchanged.
                var structObjId = GetMi3295Id(str.StructureObjectId);

                // An error is recorded but the object is still added, so the caller can report
                // every problem at once.
                if (structObjId < 0)
                    errors.Add(new TranslateError(TranslateErrors.UploadError, "StrucureObject not supported in instrument!",
                        "GuId:" + str.Guid));

                // Level is the number of ancestors (0 at the top) and LevelIndex is the zero-based
                // position among siblings. For example, the third child of the first top-level
                // object gets Level 1 and LevelIndex 2.
                var li = new LevelIndexAndType {Level = objLinked.Links.Count, LevelIndex = structureList.IndexOf(str), StructureObjectTypeId = structObjId};
                objLinked.Links.Add(li);
                CheckStructureObjectState(str,errors);
                targetList.Add(objLinked);
                // Recursion passes objLinked as the parent so the child copies the full path,
                // including this object's own link.
                if (str.Children.Any())
                    RecCreateObjects(str.Children, objLinked, targetList,errors);
            }
        }

        /// <summary>
        /// Adds one error per broken rule. Several can apply to one object: an empty, duplicated or
        /// over-36-character GuId, a missing naming parameter, a naming value over 21 characters,
        /// or a structure type id of 11.
        /// </summary>
        private void CheckStructureObjectState(IciStructureObject structureObject,List<TranslateError> errors)
        {
            // An empty GuId is never added to the duplicate list, so two objects with empty GuIds
            // each get the "empty" error and not a duplicate error.
            if (string.IsNullOrEmpty(structureObject.Guid))
                errors.Add(new TranslateError(TranslateErrors.UploadError, "StructureObject Id is empty (Name: " + structureObject.Name + ")!"));
            else if (_duplicateCheckList.Any(x => string.CompareOrdinal(x, structureObject.Guid) == 0))
                errors.Add(new TranslateError(TranslateErrors.UploadError, "StructureObject Id:" + structureObject.Guid + " has duplicate!"));
            else
                _duplicateCheckList.Add(structureObject.Guid);

            // The null-conditional makes this false for a null GuId, which the first check already
            // reports.
            if (structureObject.Guid?.Length > 36)
                errors.Add(new TranslateError(TranslateErrors.UploadError, $"StructureObject IF overflows (Lenght limit {36})",
                    "Id:" + structureObject.Guid));

            // GetNamingParameter is called again in the next check, so a missing parameter gives
            // this error only and no length error.
            if (structureObject.GetNamingParameter() == null)
                errors.Add(new TranslateError(TranslateErrors.UploadError, "Naming parameter NULL",
                    "Id:" + structureObject.Guid));

            // Only values of IciBaseParameterWithGeneralValue are length-checked; other parameter
            // types pass this rule.
            if ((structureObject.GetNamingParameter() as IciBaseParameterWithGeneralValue)?.Value.Length > 21)
                errors.Add(new TranslateError(TranslateErrors.UploadError, $"Naming parameter value overflows (Lenght limit: {21})",
                    "Id:" + structureObject.Guid));

            if (structureObject.StructureObjectId == 11)
                errors.Add(new TranslateError(TranslateErrors.UploadError, "StrucureObject not supported in instrument!",
                    "Id:" + structureObject.Guid));
        }

        #endregion

        #region Compile

        /// <summary>
        /// Builds an IciProject from resources read from the instrument and throws a
        /// TranslateException if any line failed to parse.
        /// </summary>
        public IciProject Compile(IEnumerable<IciProjectResource> resources)
        {
            var errors = new List<TranslateError>();

            var projectOut = TranslateDownloadedDataToProject(resources, errors);

            if (errors.Any())
                throw new TranslateException("Errors while downloading the project!", errors);

            return projectOut;
        }

        /// <summary>
        /// Runs in a fixed order. It parses the instrument, picks the variant and region, and sorts
        /// each line into measurement objects or name records. It throws if any line failed, then
        /// links parents, applies names, orders children, and finally hangs the top-level objects
        /// under a new root.
        /// </summary>
        private IciProject TranslateDownloadedDataToProject(IEnumerable<IciProjectResource> resources,
            List<TranslateError> errors)
        {
            // Set before any line is parsed because both line parsers use it for CRC checks.
            _crcCalculator = new Crc16();
            var returnedData = resources.ToList();

            // Single throws unless exactly one "instrumentData" resource is present; that resource
            // is required, whereas "results" and "names" are optional.
            var instrumentRaw = Encoding.UTF8.GetString(returnedData.Single(x => x.Name == "instrumentData").Read()).Split('\r');

            var instrument = InstrumentFactory.ParseFromMwhValues(instrumentRaw.ToList());

            // Every downloaded project gets the same name and region id; the child region is
            // filled in below when the variant lists that region.
            var project = new IciProject
            {
                Name = "PROJECT",
                InRegion =
                {
                    RegionId = 5000 //Default region for ALL
                }
            };

            project.Instruments.Add(instrument);

            var mediaResourceAsString = new List<string>();

            // Lines from "results" are added before lines from "names", so measurement objects
            // exist in their list before name records are applied.
            var resultsAndErrorsRes = returnedData.SingleOrDefault(x => x.Name == "results");

            if (resultsAndErrorsRes != null)
            {
                var rawData = Encoding.UTF8.GetString(resultsAndErrorsRes.Read());
                mediaResourceAsString.AddRange(CommonHelpers.DevideStringToChunks(rawData, new[] { "\r\n" }));
            }

            var namesAndNamingsRes = returnedData.SingleOrDefault(x => x.Name == "names");

            if (namesAndNamingsRes != null)
            {
                var rawData = Encoding.UTF8.GetString(namesAndNamingsRes.Read());
                mediaResourceAsString.AddRange(CommonHelpers.DevideStringToChunks(rawData, new[] { "\r\n" }));
            }

            // The instrument's ProfileCode must match a known variant, otherwise the whole
            // download fails with no partial project.
            var selInstrumentVariant = DataDisplayInfos.InstrumentVariantInfoList.FirstOrDefault(x => x.Code == instrument.ProfileCode);

            if (selInstrumentVariant == null)
            {
                throw new TranslateException("Instrument Variant not found or not allowed!");
            }

            SimpleRegionInfo? selRegion = null;

            // When the variant has no region with this id, selRegion stays null, ChildRegionId is
            // left as it is, and the measurement parser gets 0 for both region values.
            if (selInstrumentVariant.SimpleRegionInfoList.Exists(c => c.Id == project.InRegion.RegionId))
                selRegion = selInstrumentVariant.SimpleRegionInfoList.First(
                    c => c.Id == project.InRegion.RegionId);


            if (selRegion.HasValue)
                project.InRegion.ChildRegionId = (uint)selRegion.Value.GetChildRegions().Last();


            var structureObjectsOut = new List<StructureObjectWithLinks>();

            var structureObjectNames = new List<StructureObjectName>();

            // Only lines starting with "P" or "S" are used; any other line is skipped without an
            // error.
            foreach (var currLine in mediaResourceAsString)
            {
                if (currLine.StartsWith("P") || currLine.StartsWith("P2"))
                {
                    var errs = new List<MeasurementTranslateError>();
                    // Passes the region's Id and ChildMask as the two region values.
                    // Per-measurement problems go into errs, which is not added to the errors
                    // thrown below.
                    var error = ParseToStructureObjectWithMeasurements(currLine,
                        instrument,
                        selRegion.HasValue ? selRegion.GetValueOrDefault().Id : 0,
                        selRegion.HasValue ? selRegion.GetValueOrDefault().ChildMask : 0,
                        out var translatedSo,
                        errs);

                    // Each successful block becomes an object, unless one already has the same
                    // path of level, index and type. In that case its tests are moved onto the
                    // existing object, so several blocks for one test point make one object.
                    if (error.Error == TranslateErrors.NoError && translatedSo != null)
                    {
                        if (!IsTheSameObject(structureObjectsOut, translatedSo, out var guid))
                        {
                            structureObjectsOut.Add(translatedSo);
                        }
                        else
                        {
                            // Looked up by the Guid that IsTheSameObject returned.
                            var selectedSo = structureObjectsOut.Single(x => x.StructureObject.Guid == guid);
                            foreach (var tts in translatedSo.StructureObject.Tests)
                                selectedSo.StructureObject.Tests.Add(tts);
                        }
                    }
                    else
                    {
                        errors.Add(error);
                    }
                }
                else if (currLine.StartsWith("S") || currLine.StartsWith("S2"))
                {
                    // Name records are stored for ConnectParentsNames and do not create objects
                    // here.
                    var error = ParseSimpleObjectName(currLine, Encoding.UTF8, out var rtRes);
                    if (error.Error == TranslateErrors.NoError&&rtRes!=null)
                        structureObjectNames.Add(rtRes);
                    else
                    {
                        errors.Add(error);
                    }
                }
            }

            // Any failed line stops the download before the tree is assembled.
            if (errors.Any())
                throw new TranslateException("Errors while downloading project!", errors);

            // Must run before ConnectParentsNames, which finds objects through the ChildList links
            // built here.
            ConnectParents(instrument, structureObjectsOut);
            ConnectParentsNames(instrument, structureObjectsOut, structureObjectNames);
            OrderStructureObjectsChildLists(structureObjectsOut);

            // The root has structure id 0 and a fresh random 16-character GuId on each download.
            var rootInstrumentObject = new IciStructureObject(0, RandomGenerator.Generate(16, false));

            // Objects without a parent GuId are the top level. They are attached to the root in
            // order of VintageData.LevelPossitionIndex, and their Parent is set to the root.
            var ordered = structureObjectsOut.Where(x => string.IsNullOrEmpty(x.ParrentGuId))
                .Select(y => y.StructureObject).OrderBy(x=>x.VintageData.LevelPossitionIndex);

            foreach (var o in ordered)
            {
                rootInstrumentObject.Children.Add(o);
                o.Parent = rootInstrumentObject;
            }
            project.StructureObjects.Add(rootInstrumentObject);

            return project;
        }

        /// <summary>
        /// Goes level by level from 0 to 2, so a parent's Children are filled before its own
        /// children are visited. Children are added in ascending LevelPossiton, for example
        /// positions 3, 1, 2 become 1, 2, 3.
        /// </summary>
        private void OrderStructureObjectsChildLists(List<StructureObjectWithLinks> structureObjects)
        {
            for (var level = 0; level < 3; level++)
            {
                // Uses each object's Level, which was set from the last link of its path when the
                // object was parsed or created.
                var objectsInLevel = structureObjects.Where(x => x.Level == level).ToList();

                foreach (var o in objectsInLevel)
                {
                    var childs = structureObjects.Where(x => x.ParrentGuId == o.GuId).ToList();
                    // Fills StructureObject.Children from the ChildList built by the two connect
                    // methods. The ParrentGuId matches found above are only appended to ChildList
                    // afterwards.
                    o.StructureObject.Children.AddRange(
                        o.ChildList.OrderBy(x=>x.LevelPossiton).Select(x => x.StructureObject));

                    o.ChildList.AddRange(childs);
                }
            }
        }

        /// <summary>
        /// Walks each object's link path from the top level down. It finds or creates the object
        /// for every level and links each one to the object above it, so any missing intermediate
        /// objects are created.
        /// </summary>
        private void ConnectParents(IciInstrument instrument, ICollection<StructureObjectWithLinks> objects)
        {
            // Shorter paths go first so parents exist before deeper objects look for them. OrderBy
            // buffers the source on first use, which lets objects.Add below run during the loop.
            foreach (var so in objects.OrderBy(c => c.Links.Count))
            {
                StructureObjectWithLinks currParent = null;
                var currInLvs = new List<LevelIndexAndType>();

                for (var i = 0; i < so.Links.Count; i++)
                {
                    var currInLv = so.Links[i];
                    currInLvs.Add(currInLv);

                    StructureObjectWithLinks curSl = null;
                    // The first level is searched in the whole collection, middle levels only
                    // among the current parent's children, and the last level is the object
                    // itself.
                    if (i == 0)
                        curSl = objects.SingleOrDefault(x => x.Level == currInLv.Level && x.LevelPossiton == currInLv.LevelIndex);
                    else if (i < so.Links.Count - 1)
                    {
                        if (currParent != null)
                            curSl = currParent.ChildList.SingleOrDefault(x => x.Level == currInLv.Level && x.LevelPossiton == currInLv.LevelIndex);
                    }
                    else
                        curSl = so; //Last Object

                    // No object exists at this level and position, so one is made from the path so
                    // far and added to the collection for later lookups.
                    if (curSl == null)
                    {
                        CreateStructureObject(out curSl, instrument, currInLvs);
                        objects.Add(curSl);
                    }

                    // The first object on the path becomes the starting parent; every later one is
                    // attached to the object before it.
                    if (currParent == null)
                        currParent = curSl;
                    else
                    {
                        //Connect Hierarchies
                        if (string.IsNullOrEmpty(curSl.ParrentGuId))
                        {
                            // Attaches only objects that have no parent yet, so an object reached
                            // through several paths keeps its first parent.
                            currParent.ChildList.Add(curSl);
                            curSl.ParrentGuId = currParent.GuId;
                            curSl.StructureObject.Parent = currParent.StructureObject;
                        }
                        if (string.IsNullOrEmpty(curSl.ParrentGuId))
                        {
                            currParent.ChildList.Add(curSl);
                            curSl.ParrentGuId = currParent.ParrentGuId;
                        }
                        currParent = curSl;
                    }
                }
            }
        }

        /// <summary>
        /// Follows each name record's path the way ConnectParents does, creating missing objects
        /// with the record's type. It then puts the name, and the decoded original GuId if there is
        /// one, on the object at the end of the path.
        /// </summary>
        private void ConnectParentsNames(IciInstrument instrument, List<StructureObjectWithLinks> objects, List<StructureObjectName> names)
        {
            // Shallow names first, so an object named at a higher level exists before deeper paths
            // pass through it.
            foreach (var sn in names.OrderBy(c => c.Links.Count))
            {
                StructureObjectWithLinks currParent = null;
                var currInLvs = new List<LevelIndexAndType>();
                StructureObjectWithLinks curSl = null;

                for (var i = 0; i < sn.Links.Count; i++)
                {
                    var currInLv = sn.Links[i];
                    currInLvs.Add(currInLv);
                    // Unlike ConnectParents, the last level is also searched, so a name can attach
                    // to an object that came from a measurement block.
                    if (i == 0)
                        curSl = objects.SingleOrDefault(x =>
                            x.Level == currInLv.Level && x.LevelPossiton == currInLv.LevelIndex);
                    else
                        curSl = currParent?.ChildList.SingleOrDefault(x =>
                            x.Level == currInLv.Level && x.LevelPossiton == currInLv.LevelIndex);

                    if (curSl == null)
                    {
                        // The record's type overrides the type in the links, which
                        // ParseSimpleObjectName leaves unset.
                        CreateStructureObject(out curSl, instrument, currInLvs, sn.Type);
                        objects.Add(curSl);
                    }

                    if (currParent == null)
                        currParent = curSl;
                    else
                    {
                        //Connect Hierarchies
                        if (string.IsNullOrEmpty(curSl.ParrentGuId))
                        {
                            currParent.ChildList.Add(curSl);
                            curSl.ParrentGuId = currParent.GuId;
                        }
                        currParent = curSl;
                    }
                }

                // For a name record with no nonzero index the path is empty and curSl stays null,
                // so nothing is named.
                curSl?.SetStructureObjectName(sn.Name);
                // Replacing the Guid with the one decoded from the name line gives back the GuId
                // written on upload; without it the object keeps the one built from serial and
                // positions.
                if (curSl != null && !string.IsNullOrEmpty(sn.OriginalId)) 
                    curSl.StructureObject.Guid = sn.OriginalId;
            }
        }

        /// <summary>
        /// Builds an object for the last link of the given path. Its type is the override when it
        /// is 0 or more, otherwise the link's type, translated by GetTranslatedId; its Guid comes
        /// from the whole path.
        /// </summary>
        private void CreateStructureObject(out StructureObjectWithLinks structureObject, IciInstrument instrument,
            List<LevelIndexAndType> levelIndexAndTypes, int overrideOldObjectType = -1)
        {
            // The default type comes from the deepest link, which is the level being created.
            var oldObjId = levelIndexAndTypes.Last().StructureObjectTypeId;
            if (overrideOldObjectType > -1)
                oldObjId = overrideOldObjectType;

            // Device type ids in _dictId become project ids; others are kept as they are.
            var newObjId = GetTranslatedId(oldObjId);

            structureObject = new StructureObjectWithLinks
            {
                Level = levelIndexAndTypes.Last().Level,
                LevelPossiton = levelIndexAndTypes.Last().LevelIndex,
                StructureObject = new IciStructureObject
                {
                    StructureObjectId = newObjId
                }
            };
            structureObject.StructureObject.Guid = CreateStructureObjectGuId(instrument, levelIndexAndTypes);

        }

        /// <summary>
        /// Returns true and the existing object's Guid when an object with the same number of links
        /// matches objectIn on Level, LevelIndex and type for every link. The first such object
        /// wins.
        /// </summary>
        private static bool IsTheSameObject(List<StructureObjectWithLinks> existingObjects, StructureObjectWithLinks objectIn, out string selGui)
        {
            selGui = string.Empty;

            // Comparing link counts first means a parent path never matches a deeper path that
            // begins with it.
            var filteredSo = existingObjects.Where(x => x.Links.Count == objectIn.Links.Count);
            foreach (var item in filteredSo)
            {
                var allObjectHaveInBefore = true;
                foreach (var indexLevelsAndType in item.Links)
                {
                    // Every link of the existing object must find its partner in objectIn; one
                    // miss ends the match for this candidate.
                    var ifAreTheSame = objectIn.Links.SingleOrDefault(x =>
                        x.Level == indexLevelsAndType.Level && x.LevelIndex == indexLevelsAndType.LevelIndex &&
                        x.StructureObjectTypeId == indexLevelsAndType.StructureObjectTypeId);
                    if (ifAreTheSame == null)
                        allObjectHaveInBefore = false;
                }

                if (allObjectHaveInBefore)
                {
                    selGui = item.StructureObject.Guid;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Parses one measurement block into an object that holds one test per "F" line. Any
        /// exception during parsing, including a block with no nonzero level index, becomes a
        /// ParsingUnknownException error and leaves the out value null.
        /// </summary>
        private TranslateError ParseToStructureObjectWithMeasurements(string data, IciInstrument instrument,
            int regionMask, long childRegionMask, out StructureObjectWithLinks structureObjectWithLinks,
            List<MeasurementTranslateError> errors)
        {
            structureObjectWithLinks = null;

            if (string.IsNullOrEmpty(data))
                return new TranslateError(TranslateErrors.EmptyLine);

            // Removes one leading '\r' or '\n', then a leading "\r\n" or "\n\r" pair if one
            // follows.
            if (data.StartsWith("\r") || data.StartsWith("\n"))
                data = data.Substring(1, data.Length - 1);
            if (data.StartsWith("\r\n") || data.StartsWith("\n\r"))
                data = data.Substring(2, data.Length - 2);

            try
            {
                // Splits the block into its sub-lines and fills eXeObj; a CRC mismatch on any
                // sub-line stops here with ParsingCrcError.
                var ts = TranslateRawData(data, Encoding.UTF8, out var eXeObj);
                if (ts != TranslateErrors.NoError)
                    return new TranslateError(ts);

                var tsts = new List<IciTest>();
                foreach (var measurementLine in eXeObj.MeasurementLines)
                {
                    // The GuId is built from the block's date, serial and measurement GuId; the
                    // tests after the first in a block add their place in it, so each stays apart.
                    var globalTestId = CreateMeasurementGuId(eXeObj.MeasurementDateTime,
                        instrument.SerialNumber, eXeObj.MeasurementGuId);
                    // For example, the tests in one block get the ids "base", "base-1" and
                    // "base-2".
                    if (tsts.Count > 0) globalTestId += "-" + tsts.Count;

                    // Turns one "F" line's fields into a test, using the region values passed in.
                    var tst = Mi3295TranslatorDefinedObjects.TranslateString(measurementLine, regionMask,
                        childRegionMask,
                        errors
                    );

                    tst.Guid = globalTestId;
                    
                    //override id
                    tst.InstrumentGuid = instrument.Guid;

                    // Single tests also get their GuId as parameter 0 and the block's date and
                    // time as parameter 1, in the "dd.MM.yyyy HH:mm:ss" form.
                    if (tst is IciSingleTest singleT)
                    {
                        singleT.Measurement.Parameters.Add(new IciBaseParameterWithGeneralValue
                        (
                            0,
                            globalTestId
                        )); 

                        singleT.Measurement.Parameters.Add(new IciBaseParameterWithGeneralValue
                        (
                            1,
                            eXeObj.MeasurementDateTime.ToString("dd.MM.yyyy HH:mm:ss")
                        ));
                    }

                    tsts.Add(tst);
                }

                if (ts != TranslateErrors.NoError)
                    return new TranslateError(ts);

                // The object's type and Guid come from the block's deepest link, through
                // ParseToStructureObject.
                structureObjectWithLinks = new StructureObjectWithLinks
                {
                    StructureObject = ParseToStructureObject(eXeObj, instrument)
                };

                structureObjectWithLinks.StructureObject.Tests.AddRange(tsts);
                structureObjectWithLinks.Links.AddRange(eXeObj.IndexLevelsAndTypes);
                // Last throws when no level index was nonzero, and the catch below turns that into
                // an error.
                structureObjectWithLinks.Level = eXeObj.IndexLevelsAndTypes.Last().Level;
                structureObjectWithLinks.LevelPossiton = eXeObj.IndexLevelsAndTypes.Last().LevelIndex;
            }
            catch (Exception e)
            {
                // Keeps the exception and its message on the error so the caller can report the
                // failing block.
                return new TranslateError(TranslateErrors.ParsingUnknownException, e, e.Message);
            }

            return new TranslateError(TranslateErrors.NoError);
        }

        /// <summary>
        /// Parses one name line with the fields "S;L0;L1;L2;type;name[;hexGuid]". When the line's
        /// first field is not "S" or "S2", it returns an empty record with NoError.
        /// </summary>
        private TranslateError ParseSimpleObjectName(string data, Encoding encoding, out StructureObjectName returnedData)
        {
            returnedData = null;
            var levelCount = 3;

            if (string.IsNullOrEmpty(data))
                return new TranslateError(TranslateErrors.EmptyLine);

            var strV = data;
            if (strV.StartsWith("\r") || strV.StartsWith("\n"))
                strV = strV.Substring(1, strV.Length - 1);
            if (strV.StartsWith("\r\n") || strV.StartsWith("\n\r"))
                strV = strV.Substring(2, strV.Length - 2);

            // Split before the CRC check, so when a CRC follows the last field, the ";!" suffix
            // stays part of that field's text.
            var fullLine = strV.Split(';');

            // Only lines with the ";!" marker are checked. The text before it is hashed, and the
            // hash must equal the text after it as four upper-case hex digits once new lines are
            // cleared.
            if (strV.Contains(";!"))
            {
                var fullLineDropCrc = Regex.Split(strV, ";!");
                var byteArray = encoding.GetBytes(fullLineDropCrc[0]);
                var crcReadOnDevice = _crcCalculator.CalculateCrc16(byteArray);

                if (string.CompareOrdinal(CrcHelper.ClearNewLines(fullLineDropCrc[1]), crcReadOnDevice.ToString("X4")) != 0)
                    return new TranslateError(TranslateErrors.ParsingCrcError);
            }

            var sno = new StructureObjectName();

            // Unlike measurement links, these links carry no type; the type is kept once on the
            // record.
            if (fullLine[0] == "S" || fullLine[0] == "S2")
            {
                for (var i = 0; i < levelCount; i++)
                {
                    var nLai = new LevelIndexAndType
                    {
                        Level = i,
                        LevelIndex = Convert.ToInt32(fullLine[1 + i])
                    };

                    // Index 0 means no object at that level, so for "S;2;1;0;..." the path has two
                    // links: Level 0 index 2 and Level 1 index 1.
                    if (nLai.LevelIndex > 0)
                        sno.Links.Add(nLai);
                }

                // Convert.ToInt32 throws on a missing or non-numeric field; this method has no
                // catch, so the exception reaches the caller.
                sno.Type = Convert.ToInt32(fullLine[1 + levelCount]);
                sno.Name = fullLine[1 + levelCount + 1];

                // The hex GuId field is optional; a line with only six fields keeps OriginalId
                // null.
                if (fullLine.Count() > 1 + levelCount + 2)
                {
                    var sb = new StringBuilder();
                    var valAsString = fullLine[1 + levelCount + 2];
                    // Reads two hex digits per character, for example "616200" gives "ab" plus a
                    // NUL. An odd-length field makes Substring throw.
                    for (var i = 0; i < valAsString.Length; i += 2)
                    {
                        var singleCh = valAsString.Substring(i, 2);
                        sb.Append(Convert.ToChar(Convert.ToUInt32(singleCh, 16)));
                    }

                    // NUL characters are removed so padding after the GuId does not end up in the
                    // Guid.
                    sno.OriginalId = sb.ToString().Replace("\0", string.Empty);
                }

                sno.OriginalStringLine = strV;
            }

            returnedData = sno;

            return new TranslateError(TranslateErrors.NoError);
        }

        /// <summary>
        /// Returns null for a null input. Otherwise the object's type comes from the deepest link,
        /// translated to the project id, and its Guid comes from the instrument and the full path.
        /// </summary>
        private IciStructureObject ParseToStructureObject(EurotestXeObject eurotestXe, IciInstrument instrument)
        {
            if (eurotestXe == null)
                return null;

            //Allways get last levelIndexType
            var selLevelIndexAndType = eurotestXe.IndexLevelsAndTypes.Last();
            // For example, a device type 39 in the last link becomes project id 121.
            var sId = GetTranslatedId(selLevelIndexAndType.StructureObjectTypeId);

            var str = new IciStructureObject
            {
                StructureObjectId = sId,
            };

            str.Guid = CreateStructureObjectGuId(instrument, eurotestXe.IndexLevelsAndTypes);

            return str;
        }

        /// <summary>
        /// Maps instrument type ids (keys) to project type ids (values), filled on first use.
        /// </summary>
        private Dictionary<int, int> _dictId = new Dictionary<int, int>();

        /// <summary>
        /// Fills the map only while it is empty, so repeated calls add no duplicate keys.
        /// </summary>
        private void LoadDictId()
        {
            if (_dictId.Count == 0)
            {
                _dictId.Add(38, 36);
                _dictId.Add(39, 121);
                _dictId.Add(40, 122);
            }
        }

        /// <summary>
        /// Device-to-project mapping, for example 38 gives 36; ids not in the map come back
        /// unchanged.
        /// </summary>
        private int GetTranslatedId(int oldIdIn)
        {
            LoadDictId();

            if (_dictId.ContainsKey(oldIdIn))
                return _dictId[oldIdIn];

            return oldIdIn;
        }

        /// <summary>
        /// Project-to-device mapping, for example 122 gives 40; ids not among the values come back
        /// unchanged.
        /// </summary>
        private int GetMi3295Id(int newId)
        {
            LoadDictId();

            // Each value appears once in the map, so FirstOrDefault finds the single key for it.
            return _dictId.ContainsValue(newId) ? _dictId.FirstOrDefault(x => x.Value == newId).Key : newId;
        }

        /// <summary>
        /// Joins the serial number, the instrument's structure GuId and each level index as three
        /// digits, in level order. For example, indexes 2 and 1 add "002001", so objects at the
        /// same path on one instrument always get the same Guid.
        /// </summary>
        private string CreateStructureObjectGuId(IciInstrument instrument,
            List<LevelIndexAndType> indexAndTypes)
        {
            var val = instrument.SerialNumber + instrument.StructureGuId;
            foreach (var ilat in indexAndTypes.OrderBy(c => c.Level))
                val += ilat.LevelIndex.ToString("D3");
            return val;
        }

        /// <summary>
        /// The result is a fixed-width stamp (four-digit year, then month, day, hour, minute and
        /// second as two digits each, 14 characters in all), followed by the measurement GuId and
        /// the serial.
        /// </summary>
        public static string CreateMeasurementGuId(DateTime measurementDtm, string serial, string measGuId)
        {
            var valueIn = $"{measurementDtm.Year:D4}{measurementDtm.Month:D2}{measurementDtm.Day:D2}{measurementDtm.Hour:D2}{measurementDtm.Minute:D2}{measurementDtm.Second:D2}{measGuId}{serial}";
            return valueIn;
        }

        /// <summary>
        /// Reads each '\r'-separated sub-line by its first field: "A" is the autotest header, "P"
        /// or "P2" the level path, "D" the date, time and measurement GuId, "R" the retest date,
        /// and "F" a measurement. Other first fields are ignored. A CRC mismatch returns at once;
        /// conversion failures throw to the caller.
        /// </summary>
        private TranslateErrors TranslateRawData(string data, Encoding encoding, out EurotestXeObject eurotestXe)
        {
            eurotestXe = new EurotestXeObject();

            //Root Data
            var lines = data.Split('\r');
            // The whole block text is kept on the object as it arrived, before the sub-lines are
            // cleaned.
            eurotestXe.OriginalStringChunk = data;

            foreach (var line in lines)
            {
                //Removes carage returns
                var strV = line;
                if (strV.StartsWith("\r") || strV.StartsWith("\n"))
                    strV = strV.Substring(1, strV.Length - 1);
                if (strV.StartsWith("\r\n") || strV.StartsWith("\n\r"))
                    strV = strV.Substring(2, strV.Length - 2);

                var fullLine = strV.Split(';');

                // Same CRC rule as for name lines, except that the text after ";!" is compared
                // without clearing new lines.
                if (strV.Contains(";!"))
                {
                    var fullLineDropCrc = Regex.Split(strV, ";!");
                    var byteArray = encoding.GetBytes(fullLineDropCrc[0]);
                    var crcReadOnDevice = _crcCalculator.CalculateCrc16(byteArray);

                    if (string.CompareOrdinal(fullLineDropCrc[1], crcReadOnDevice.ToString("X4")) != 0)
                        return TranslateErrors.ParsingCrcError;
                }

                switch (fullLine[0])
                {
                    // Fields 1 to 3 are the measurement count, status and type, all parsed as
                    // integers.
                    case "A":
                        eurotestXe.Autotest = new EurotestXeAutotestObject
                        {
                            NumberOfMeasurementsInAutoTest = Convert.ToInt32(fullLine[1]),
                            AutotestStatus = Convert.ToInt32(fullLine[2]),
                            AutotestTypeId = Convert.ToInt32(fullLine[3])
                        };
                        break;
                    case "P":
                    case "P2":
                        // Fields 1 to 3 are level indexes and fields 4 to 6 their types. For
                        // example, "P;2;1;0;38;39;0" keeps the links (0, 2, 38) and (1, 1, 39) and
                        // drops level 2.
                        for (var i = 0; i < 3; i++)
                        {
                            var nLai = new LevelIndexAndType
                            {
                                Level = i,
                                LevelIndex = Convert.ToInt32(fullLine[i + 1]),
                                StructureObjectTypeId = Convert.ToInt32(fullLine[i + 4])
                            };
                            if (nLai.LevelIndex > 0)
                                eurotestXe.IndexLevelsAndTypes.Add(nLai);
                        }

                        eurotestXe.OriginalStringLine = strV;
                        break;
                    case "D":
                        // Fields 1 to 3 are day, month and year, and fields 4 to 6 are hour,
                        // minute and second.
                        var dateS = fullLine[1] + "." + fullLine[2] + "." + fullLine[3];
                        var timeS = fullLine[4] + ":" + fullLine[5] + ":" + fullLine[6];
                        // When the date or the time does not parse, that part comes from the fixed
                        // DateTime in the code, so bad text never throws here.
                        if (!DateTime.TryParseExact(dateS, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out var dateDecoded))
                            dateDecoded = new DateTime(1800, 1, 1);

                        if (!DateTime.TryParseExact(timeS, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.None, out var timeDecoded))
                            timeDecoded = new DateTime(1800, 1, 1);

                        eurotestXe.MeasurementDateTime = new DateTime(
                            dateDecoded.Year,
                            dateDecoded.Month,
                            dateDecoded.Day,
                            timeDecoded.Hour,
                            timeDecoded.Minute,
                            timeDecoded.Second);

                        // Field 7 is the measurement GuId, unless it begins with "!", which marks
                        // the CRC that ends a line with no GuId.
                        if (fullLine.Length > 7 && !fullLine[7].StartsWith("!"))
                            eurotestXe.MeasurementGuId = fullLine[7];
                        break;
                    case "R":
                        // Fields are day, month and year, in that order; an invalid date makes the
                        // DateTime constructor throw.
                        eurotestXe.ReTestDateTime =
                            new DateTime(Convert.ToInt32(fullLine[3]), Convert.ToInt32(fullLine[2]), Convert.ToInt32(fullLine[1]));
                        break;
                    case "F":
                        // The split fields are stored whole, and each one becomes a test in
                        // ParseToStructureObjectWithMeasurements.
                        eurotestXe.MeasurementLines.Add(fullLine);
                        break;
                }
            }

            // Reaching the end means every CRC present matched; missing sub-lines, such as a block
            // with no "D", are not reported here.
            return TranslateErrors.NoError;
        }
        #endregion
    }
}
