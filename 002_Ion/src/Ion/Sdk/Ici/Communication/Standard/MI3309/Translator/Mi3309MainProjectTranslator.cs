/*
 * Turns a set of downloaded resources into one project with one instrument and a tree of structure
 * objects. The instrument-data resource gives the instrument and its profile. The optional
 * measurement-results resource is split into entries, one per appliance. TranslateRawData reads an
 * entry's records into an ApplianceObject, checking CRCs on the way.
 * ParseToStructureObjectWithMeasurements then turns it into a structure object holding the
 * translated tests. Every appliance object is hung under one root object, and any entry-level
 * error aborts the whole compile with a TranslateException.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Extensions;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.Factories;
using Ion.Sdk.Ici.Communication.Standard.Helpers;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ipp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Text.RegularExpressions;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Translator
{
    /// <summary>
    /// Holds no state besides the CRC helper, so one instance can translate several resource sets
    /// one after another.
    /// </summary>
    internal class Mi3309MainProjectTranslator
    {
        /// <summary>
        /// Shared by every TranslateRawData call to check the CRC suffix on each record that
        /// carries one.
        /// </summary>
        private Crc16 _crcCalculator;

        public Mi3309MainProjectTranslator()
        {
            _crcCalculator = new Crc16();
        }

        /// <summary>
        /// Entry point: collects entry-level errors and throws if any were recorded. Otherwise it
        /// returns the built project.
        /// </summary>
        public IciProject Compile(IEnumerable<IciProjectResource> resources)
        {
            List<TranslateError> errors = new List<TranslateError>();
            var outProject = TranslateDownloadedDataToProject(resources, errors);
            var errorFound = errors.Any();
            if (errorFound)
            {
                throw new TranslateException("Μεταγλώτιση Installation κατέληξε με σήμανση λάθους :-(", errors);
            }
            return outProject;
        }

        // General Procedures
        private IciProject TranslateDownloadedDataToProject(IEnumerable<IciProjectResource> resources, ICollection<TranslateError> errors)
        {
            IciProject projectFile;
            // Reuses the sequence if it is already an array, so the Single and SingleOrDefault
            // lookups below do not enumerate the input twice.
            var resFilesArray = resources as IciProjectResource[] ?? resources.ToArray();
            // Single throws if the instrument-data resource is missing or appears more than once.
            // Its text is split into lines at carriage returns for the instrument factory.
            var dataInstLines = Encoding.UTF8.GetString(resFilesArray.Single(x => x.Name == Mi3309Utility.Defaults.StoredInstrumentData).Read()).Split('\r');
            
            // GET Appliance data
            var instrument = InstrumentFactory.ParseFromMwhValues(dataInstLines.ToList());

            // project info
            projectFile = new IciProject { Name = "ΑΡΧΕΙΟ ΕΓΚΑΤΑΣΤΑΣΗΣ", InRegion = { RegionId = 2000 } };
            
            projectFile.Instruments.Add(instrument);

            var rawTestsDataWithHeaders = new List<string>();
            // This resource is optional. When it is absent, the project ends up with the
            // instrument and an empty root object. Two resources with this name make
            // SingleOrDefault throw.
            var dataLinesResource = resFilesArray.SingleOrDefault(x => x.Name == Mi3309Utility.Defaults.StoredMeasurementResultsNameText);
            if (dataLinesResource != null)
            {
                var dataLines = Encoding.UTF8.GetString(dataLinesResource.Read());
                // Each piece split off at a null character is handled below as one appliance entry
                // with its own records.
                rawTestsDataWithHeaders.AddRange(StringSplitExtensions.SplitEntries(dataLines, new string[] { "\0" }));
            }

            // The instrument's profile code must match a known variant, or translation stops with
            // an exception before any entry is parsed.
            var profileFromExampleObject = DataDisplayInfos.InstrumentVariantInfoList.FirstOrDefault(x => x.Code == instrument.ProfileCode);
            if (profileFromExampleObject == null) throw new TranslateException("Not supported profile");

            SimpleRegionInfo? simpleRegionInfo = null;
            // Looks up the region whose id equals the fixed 2000 set above. If the profile does
            // not list it, ChildRegionId keeps its default and every test is translated with 0 for
            // both region id and child mask.
            if (profileFromExampleObject.SimpleRegionInfoList.Exists(ct => ct.Id == projectFile.InRegion.RegionId)) simpleRegionInfo = profileFromExampleObject.SimpleRegionInfoList.First(ct => ct.Id == projectFile.InRegion.RegionId);
            if (simpleRegionInfo != null) projectFile.InRegion.ChildRegionId = (uint)simpleRegionInfo.Value.GetChildRegions().Last();

            List<IciStructureObject> structureObjectList = new List<IciStructureObject>();

            // Counts entries only for the debug progress output.
            int i = 0;
            var sw = new Stopwatch();
            sw.Start();
            foreach (var data in rawTestsDataWithHeaders)
            {
                // An empty prefix matches every string, so each entry reaches the parser.
                if (data.StartsWith(""))
                {
                    Stopwatch s = new Stopwatch();
                    s.Start();
                    Debug.WriteLine(string.Format("Progress: ({0} / {1} , {2})", i, rawTestsDataWithHeaders.Count, data.Replace("\r", "")));
                    var measurementErrors = new List<MeasurementTranslateError>();
                    // Per-measurement errors go into a list that is fresh for each entry. Only the
                    // returned TranslateError decides whether the entry is kept or recorded as a
                    // failure.
                    var translateResult = ParseToStructureObjectWithMeasurements(data, instrument, simpleRegionInfo?.Id ?? 0, (uint)(int)(simpleRegionInfo?.ChildMask ?? 0), out var iciStructureObjectWmu, measurementErrors);
                    s.Stop();
                    Debug.WriteLine("Time for PARSING TO OBJECT '" + s.Elapsed);
                    if (translateResult.Error == TranslateErrors.NoError && iciStructureObjectWmu != null)
                    {
                        structureObjectList.Add(iciStructureObjectWmu);
                    }
                    else
                    {
                        errors.Add(translateResult);
                    }
                }
                i++;
            }

            // Stops before the tree is built, so a project is returned only when every entry
            // translated.
            if (errors.Any()) throw new TranslateException("Μεταγλώτιση Κατέληξε με σήμανση λάθους :-(", errors);

            // Root node with id 0 and a random value from RandomGenerator.Generate(16). Every
            // appliance object becomes its child.
            var project = new IciStructureObject(0, RandomGenerator.Generate(16))
            {
                Name = "Root Structure Object",
            };

            foreach (var structureObject in structureObjectList)
            {
                // Links both ways, parent pointer and Children list, so the tree can be walked
                // from either end.
                structureObject.Parent = project;
                project.Children.Add(structureObject);
            }

            projectFile.StructureObjects.Add(project);

            sw.Stop();
            Console.WriteLine(string.Format("> > > > Time for PARSING ALL '" + sw.Elapsed));
            return projectFile;

        }

        /// <summary>
        /// Joins serial number, appliance GUID, the first two fields after the empty leading token,
        /// and the CRC text. Example: serial "S1", GUID "G", tokens "", "A", "B" and CRC "1F" give
        /// "S1G-A-B1F".
        /// </summary>
        private static string CreateMeasurementGuId(MeasurementLine measurementLine, IciInstrument instrument, ApplianceObject appliance)
        {
            string retVal;
            retVal = instrument.SerialNumber + appliance.ApplianceGuid + "-" +
                     measurementLine.Line[1] + "-" + measurementLine.Line[2] + measurementLine.OriginalInstLineCrcValue;
            return retVal;
        }

        /// <summary>
        /// Reports failure through the returned TranslateError instead of throwing. structureObject
        /// stays null unless NoError is returned. Exceptions from bad records, such as too few
        /// fields, are caught below and returned as ParsingUnknownException.
        /// </summary>
        internal TranslateError ParseToStructureObjectWithMeasurements(
            string data, IciInstrument instrument, int regionMask, long childRegionMask, out IciStructureObject structureObject, List<MeasurementTranslateError> errors)
        { 
            structureObject = null;

            // An empty entry counts as an entry-level error, so the caller will reject the whole
            // compile.
            if (string.IsNullOrEmpty(data)) return new TranslateError(TranslateErrors.EmptyLine);
            // Without trimming, a trailing carriage return would leave an empty last record. Its
            // empty first token would be taken as a measurement line.
            data = data.Trim(new[] { '\r', '\n' });

            try
            {
                var dataErr = TranslateRawData(data, Encoding.UTF8, out var appliance);
                // A CRC mismatch in any record rejects the whole entry, not just that record.
                if ((uint)dataErr != 0)
                {
                    return new TranslateError(dataErr);
                };

                List<IciTest> testsList = new List<IciTest>();
                foreach (var measureLine in appliance.MeasurementLines)
                {
                    var guid = CreateMeasurementGuId(measureLine, instrument, appliance);

                    var measurementErrors = new List<MeasurementTranslateError>();
                    // Region id and child mask come from the caller's profile lookup and are
                    // passed through unchanged.
                    var baseTest = MeasurementTranslator.TranslateTest(measureLine.Line, regionMask, childRegionMask, measurementErrors);

                    var existErrors = measurementErrors.Any();
                    // A test that fails to translate is left out. Its errors are added to the
                    // caller's list, but the entry still returns NoError if nothing else fails.
                    if (existErrors)
                    {
                        errors.AddRange(measurementErrors);
                        continue;
                    }

                    // Ties the test to this appliance entry and to the instrument via their
                    // identifiers.
                    baseTest.Guid = guid;
                    baseTest.InstrumentGuid = instrument.Guid;

                    if (baseTest is IciSingleTest test)
                    {
                        // Single tests also get the GUID and the appliance's measurement timestamp
                        // as parameters 0 and 1. Predefined inspections store the timestamp
                        // directly instead.
                        test.Measurement.Parameters.Add(new IciBaseParameterWithGeneralValue(0, guid.Trim()));
                        test.Measurement.Parameters.Add(new IciBaseParameterWithGeneralValue(1, appliance.MeasurementDateTime.ToString("dd/MM/yyyy HH:mm:ss")));
                    }
                    else if (baseTest is IciPredefinedInspection inspection)
                    {
                        inspection.TestDateTime = appliance.MeasurementDateTime;
                    }

                    testsList.Add(baseTest);
                }

                if ((uint)dataErr != 0)
                {
                    return new TranslateError(dataErr);
                }

                // The appliance object is built only after all its tests are translated, then
                // receives the surviving tests.
                structureObject = ParseToStructureObject(appliance);
                structureObject.Tests.AddRange(testsList);

            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("Could not translate data \r\n {0} \r\n Inner Exceptions : \r\n {1}", ex, ex.InnerException));
                return new TranslateError(TranslateErrors.ParsingUnknownException, ex, ex.Message);
            }

            return new TranslateError(TranslateErrors.NoError);
        }

        /// <summary>
        /// Maps the appliance fields onto numbered parameters of a new structure object with id 42.
        /// Trim is called on each string field, so a field never set by a "3" or "1" record throws
        /// here, and the caller reports that as ParsingUnknownException.
        /// </summary>
        private IciStructureObject ParseToStructureObject(ApplianceObject appliance)
        {
            IciStructureObject structureObject;
            
            if (appliance == null) structureObject = null;
            else
            {
                structureObject = new IciStructureObject
                {
                    StructureObjectId = 42,
                    Guid = appliance.ApplianceGuid,
                };

                structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(64, appliance.ApplianceGuid.Trim()));
                structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(194, appliance.ApplianceId.Trim()));
                structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(195, appliance.ApplianceName.Trim()));
                structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(212, appliance.ApplianceLocation.Trim()));
                structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(259, appliance.ApplianceUsername.Trim()));
                structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(261, DateExtensions.FormatDate(appliance.MeasurementDateTime)));

                // The retest date and the test period are added only when the "14" record parsed
                // to a valid date.
                if (appliance.ReTestDateTime != null)
                {
                    structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(257, DateExtensions.FormatDate(appliance.ReTestDateTime.Value)));

                    // The month count from DateExtensions.MonthsBetween is stored as text.
                    int testPeriod = DateExtensions.MonthsBetween(appliance.MeasurementDateTime, appliance.ReTestDateTime.Value);
                    structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(215, testPeriod.ToString()));
                }

                structureObject.Parameters.Add(new IciBaseParameterWithGeneralValue(255, appliance.ApplianceCodeNumber.Trim()));
            }
            return structureObject;
        }

        /// <summary>
        /// Reads one entry record by record, split at carriage returns, filling a single
        /// ApplianceObject. Records are semicolon-separated and their first token selects the
        /// field. Unknown first tokens are ignored.
        /// </summary>
        private TranslateErrors TranslateRawData(string data, Encoding encoding, out ApplianceObject appliance)
        {
            appliance = null;
            string[] pdata = data.Split(new[] { '\r' });
            foreach (var s in pdata)
            {
                var myString = s;
                if (myString.StartsWith("\0", StringComparison.Ordinal)) myString = myString.Substring(1, myString.Length - 1);
                if (myString.StartsWith("\0", StringComparison.Ordinal)) myString = myString.Substring(2, myString.Length - 2);

                var mytok = myString.Split(';');

                // Created on the first record, so the switch below never sees a null appliance.
                if (appliance == null)
                {
                    appliance = new ApplianceObject();
                }

                // A record carrying '*' is checked by computing the CRC of the text before the
                // star in the given encoding. The result is formatted as at least two uppercase
                // hex digits and compared ordinally with the text after it.
                if (myString.Contains("*"))
                {
                    var fromTest = Regex.Split(myString, @"\*", RegexOptions.None);
                    var inputByteData = encoding.GetBytes(fromTest[0]);
                    var calcCrc16 = _crcCalculator.CalculateCrc16(inputByteData);
                    if (string.CompareOrdinal(fromTest[1], calcCrc16.ToString("X2")) != 0) return TranslateErrors.ParsingCrcError;
                    // The last verified CRC is kept and copied onto every later measurement line,
                    // including one on this same record, because the check runs before the switch.
                    appliance.CrcValue = fromTest[1];
                }

                switch (mytok[0])
                {
                    case "0":
                        break;
                    case "1":
                        //7. Ονοματεπώνυμο Χειριστή
                        appliance.ApplianceUsername = mytok[1];
                        break;
                    case "2":
                        //0. Ημέρα/Μήνας/Έτος/Ώρα/Λεπτά/Δευτερόλεπτα Τελ. Δοκιμής
                        try
                        {
                            // Tokens 1 to 6 are day, month, year, hour, minute and second. A
                            // seconds field starting with a null character counts as zero.
                            var sec = (mytok[6].StartsWith("\0", StringComparison.Ordinal)) ? 0 : Convert.ToInt32(mytok[6]);
                            appliance.MeasurementDateTime = new DateTime(Convert.ToInt32(mytok[3]),
                                Convert.ToInt32(mytok[2]), Convert.ToInt32(mytok[1]), Convert.ToInt32(mytok[4]),
                                Convert.ToInt32(mytok[5]), Convert.ToInt32(sec));
                        }
                        catch (Exception)
                        {
                            // Any failure, from too few tokens or from non-numeric or out-of-range
                            // values, gives this fixed fallback value.
                            appliance.MeasurementDateTime = new DateTime(1800, 1, 1);
                        }
                        break;
                    case "3":
                        appliance.ApplianceGuid = mytok[1];
                        appliance.ApplianceCodeNumber = mytok[3];
                        appliance.ApplianceId = mytok[5];
                        appliance.ApplianceName = mytok[6];
                        appliance.ApplianceLocation = mytok[7];
                        break;
                    case "14":
                        //6. Ημέρα/Μήνας/Έτος ΤΕΔΕ (ή 0)
                        if (appliance == null) appliance = new ApplianceObject();
                        try
                        {
                            // Tokens 1 to 3 are day, month and year. Zeros or bad values throw,
                            // and the catch leaves the retest date empty.
                            appliance.ReTestDateTime = new DateTime(Convert.ToInt32(mytok[3]),Convert.ToInt32(mytok[2]),Convert.ToInt32(mytok[1]));;
                        }
                        catch (Exception)
                        {
                            appliance.ReTestDateTime = null;
                        }
                        
                        break;
                    // Records with an empty first token are measurement lines. Their full token
                    // array, empty first token included, is kept for the test translator.
                    case "":
                    {
                        //Τα Test
                        var measureLine = new MeasurementLine();
                        measureLine.Line = mytok;
                        measureLine.OriginalInstLineCrcValue = appliance.CrcValue;
                        appliance.MeasurementLines.Add(measureLine);
                        break;
                    }
                }
            }
            return TranslateErrors.NoError;
        }

        /// <summary>
        /// Gathers the fields of one appliance entry while its records are read. Record "1" sets
        /// the user name, "2" the measurement time, "3" the identity fields, "14" the retest date,
        /// and the CRC suffix the CRC value.
        /// </summary>
        class ApplianceObject
        {
            public string CrcValue { get; set; }
            public string ApplianceGuid { get; set; }
            public string ApplianceCodeNumber { get; set; }
            public string ApplianceId { get; set; }
            public string ApplianceName { get; set; }
            public string ApplianceLocation { get; set; }
            public string ApplianceUsername { get; set; }
            public DateTime MeasurementDateTime { get; set; }
            public DateTime? ReTestDateTime { get; set; }
            /// <summary>
            /// Created in the constructor and getter-only, so it is never null and can be filled in
            /// place.
            /// </summary>
            public List<MeasurementLine> MeasurementLines { get; }

            public ApplianceObject()
            {
                MeasurementLines = new List<MeasurementLine>();
            }
        }

        /// <summary>
        /// One measurement record. Line[0] is the empty selector token, so the test fields start at
        /// Line[1].
        /// </summary>
        public class MeasurementLine
        {
            public string[] Line { get; set; }

            public string OriginalInstLineCrcValue { get; set; }
        }
    }
}
