/*
 * Converts one instrument record, already split into string fields, into an IciTest by looking up
 * a table of per-measurement translation entries and running the matching entry's delegate.
 * TranslateString fills the static table on first use, parses the function and sub-function ids
 * from fields 1 and 2, and picks the single matching entry, with a field-5 tie-break for the two
 * RCD entries. Each delegate reads fields at fixed offsets from its entry's IndexOffset and
 * attaches parameters, limits and results to the test's measurement. The value is built by
 * GetParameter, GetResult or GetLimit, which share GetModifiedString for skipping empties,
 * decoding, dictionary translation and unit appending. Values that GetModifiedString skips come
 * back as null and are dropped by the Add helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Translator
{
    /// <summary>
    /// Holds the translation table for this instrument family and the helpers its delegates use;
    /// every member is static, so the table is shared by all callers in the process.
    /// </summary>
    class Mi309TranslatorDefinedObjects
    {
        /// <summary>
        /// Translation entries, filled once by CreateTranslatorList when TranslateString finds the
        /// list empty and never cleared afterwards.
        /// </summary>
        private static readonly List<TranslatorDefinedObject> DefinedObjects = new List<TranslatorDefinedObject>();

        /// <summary>
        /// Builds every entry and appends it to DefinedObjects. Each entry gets its function-id
        /// list, sub-function-id list, a number and a name, plus a TranslateFunction delegate.
        /// Field positions in the delegates are relative to PossitionIndexes.IndexOffset, so an
        /// entry reads the same relative layout wherever its block starts. The delegates cast the
        /// IciTest they receive to IciSingleTest or IciPredefinedInspection, and a record routed to
        /// an entry with the other test type would throw InvalidCastException.
        /// </summary>
        private static void CreateTranslatorList()
        {
            // Function 1, sub-function 0: four results, ids 1 to 4, taken from fields +4 to +7
            // with the default flags. Those flags mean no dictionary translation, skipped when
            // empty, and unit decoding on.
            Mi3309TranslatorDefinedObject voltageTest = new Mi3309TranslatorDefinedObject(new List<int> { 1 }, new List<int> { 0 }, 72, "VoltageTest")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    // Each call reads one field; when GetModifiedString treats it as empty,
                    // GetResult returns null and AddResultToMeasurement adds nothing, so a blank
                    // field simply leaves out that result.
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(1, dataIn[baseObject.PossitionIndexes.IndexOffset + 4]));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(2, dataIn[baseObject.PossitionIndexes.IndexOffset + 5]));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(3, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(4, dataIn[baseObject.PossitionIndexes.IndexOffset + 7]));
                }
            };
            DefinedObjects.Add(voltageTest);

            // Function 5, sub-function 0. Shares its layout with the Insulation-S entry below,
            // which differs only in the sub-function id, the limit id (46 here, 48 there) and the
            // first result id (139 here, 236 there).
            Mi3309TranslatorDefinedObject insulation = new Mi3309TranslatorDefinedObject(new List<int> { 5 }, new List<int> { 0 }, 118, "Insulation")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    // Reads field 2 itself, not an offset field. This is the same field
                    // TranslateString parses as the sub-function id, and it is mapped through the
                    // translation dictionary for parameter 161 with no unit appended.
                    var measVoltage = dataIn[2];
                    AddParameterToMeasurement(((IciSingleTest) measurement).Measurement, GetParameter(161, measVoltage, true, true, false));
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(4, limit, false, true));
                    var measDuration = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    // The field at +3 goes in as a limit, through GetLimit, not as a parameter, so
                    // its unit comes from the result-limit info list and it lands in
                    // Measurement.Limits.
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(46, measDuration, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(139, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(10, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], false, true));
                }
            };
            DefinedObjects.Add(insulation);

            // Function 5, sub-function 1: the same field layout as the Insulation entry, with
            // limit id 48 and result id 236 in place of 46 and 139.
            Mi3309TranslatorDefinedObject insulationSOldVersion = new Mi3309TranslatorDefinedObject(new List<int> { 5 }, new List<int> { 1 }, 118, "Insulation-S")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var measVoltage = dataIn[2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(161, measVoltage, true, true, false));
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(4, limit, false, true));
                    var measDuration = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(48, measDuration, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(236, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(10, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], false, true));
                }
            };
            DefinedObjects.Add(insulationSOldVersion);

            // Function 9, sub-function 5: voltage from field 2 translated as parameter 162, limit
            // parameter 73 at +2, limit 49 at +3, parameter 69 at +4. The single result, 148,
            // comes from +6; field +5 is not read.
            Mi3309TranslatorDefinedObject subLeakage = new Mi3309TranslatorDefinedObject(new List<int> { 9 }, new List<int> { 5 }, 119, "SubLeakage")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var measVoltage = dataIn[2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(162, measVoltage, true, true, false));
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(73, limit, false, true));
                    var measDuration = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(49, measDuration, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(148, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], false, true));
                }
            };
            DefinedObjects.Add(subLeakage);

            // Function 9, sub-function 6: the same layout as SubLeakage, with limit id 53 and
            // result id 237 in place of 49 and 148.
            Mi3309TranslatorDefinedObject subLeakageSOldVersion = new Mi3309TranslatorDefinedObject(new List<int> { 9 }, new List<int> { 6 }, 119, "SubLeakage-S")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var measVoltage = dataIn[2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(162, measVoltage, true, true, false));
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(73, limit, false, true));
                    var measDuration = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(53, measDuration, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(237, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], false, true));
                }
            };
            DefinedObjects.Add(subLeakageSOldVersion);

            // Function 10, sub-function 0: parameter 66 at +2, limit 43 at +3, parameter 69 at +4
            // and result 135 at +5. There is no field-2 voltage here, unlike the insulation and
            // leakage entries.
            Mi3309TranslatorDefinedObject earthBond = new Mi3309TranslatorDefinedObject(new List<int> { 10 }, new List<int> { 0 }, 80, "EarthBond")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(66, limit, false, true));
                    var measDuration = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(43, measDuration, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(135, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], false, true));
                }
            };
            DefinedObjects.Add(earthBond);

            // Function 11, sub-function 0: only two fields, +1 and +2. Both are passed through the
            // translation dictionary with no unit appended, as parameter 251 and result 151.
            Mi3309TranslatorDefinedObject polarityTest = new Mi3309TranslatorDefinedObject(new List<int> { 11 }, new List<int> { 0 }, 147, "PolarityTest")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var measDuration = dataIn[baseObject.PossitionIndexes.IndexOffset + 1];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(251, measDuration, true, true, false));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(151, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], true, true, false));
                }
            };
            DefinedObjects.Add(polarityTest);

            // Function 12, sub-function 0. The delegate treats the test as an
            // IciPredefinedInspection, and TranslateString passes ToggleState.Enabled for ids 12
            // and 13.
            Mi3309TranslatorDefinedObject visualInspection = new Mi3309TranslatorDefinedObject(new List<int> { 12 }, new List<int> { 0 }, 29, "VisualInspection")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    // The status field sits at IndexOffset plus StatusIndex. One converted status
                    // is copied to every child added below, so children 30 to 33 always share the
                    // same status.
                    var ds = dataIn[baseObject.PossitionIndexes.IndexOffset + baseObject.PossitionIndexes.StatusIndex];
                    var res = Mi3309TranslatorDefinedObject.GetGeneralStatusFromDictionary(ds);
                    IciPredefinedInspection ins = (IciPredefinedInspection) measurement;
                    ins.Children.Add(new IciPredefinedInspection { InspectionId = 30, Status = res });
                    ins.Children.Add(new IciPredefinedInspection { InspectionId = 31, Status = res });
                    ins.Children.Add(new IciPredefinedInspection { InspectionId = 32, Status = res });
                    ins.Children.Add(new IciPredefinedInspection { InspectionId = 33, Status = res });
                }
            };
            DefinedObjects.Add(visualInspection);

            // Function 13, sub-function 0. Works like VisualInspection: one status field is
            // converted once and copied onto child inspections 35, 36 and 37.
            Mi3309TranslatorDefinedObject functionalTest = new Mi3309TranslatorDefinedObject(new List<int> { 13 }, new List<int> { 0 }, 34, "FunctionalTest")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var ds = dataIn[baseObject.PossitionIndexes.IndexOffset + baseObject.PossitionIndexes.StatusIndex];
                    var res = Mi3309TranslatorDefinedObject.GetGeneralStatusFromDictionary(ds);
                    IciPredefinedInspection ins = (IciPredefinedInspection) measurement;
                    ins.Children.Add(new IciPredefinedInspection { InspectionId = 35, Status = res });
                    ins.Children.Add(new IciPredefinedInspection { InspectionId = 36, Status = res });
                    ins.Children.Add(new IciPredefinedInspection { InspectionId = 37, Status = res });
                }
            };
            DefinedObjects.Add(functionalTest);

            // Function 15, sub-function 0: limit 55 at +2, parameter 69 at +3, then results 149
            // and 79 from +4 and +5.
            Mi3309TranslatorDefinedObject difLeakage = new Mi3309TranslatorDefinedObject(new List<int> { 15 }, new List<int> { 0 }, 85, "DifLeakage")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(55, limit, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(149, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(79, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], false, true));
                }
            };
            DefinedObjects.Add(difLeakage);

            // Function 16, sub-function 0: the same layout as DifLeakage, with limit 57 and first
            // result 150.
            Mi3309TranslatorDefinedObject touchLeakage = new Mi3309TranslatorDefinedObject(new List<int> { 16 }, new List<int> { 0 }, 87, "TouchLeakage")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(57, limit, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(150, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(79, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], false, true));
                }
            };
            DefinedObjects.Add(touchLeakage);

            // First of two RCD entries with function 4 and sub-function 0. Because both match the
            // same ids, TranslateString reaches the tie-break on field 5 and selects this entry by
            // DataDisplayFunctionId 159 when that field is "1".
            Mi3309TranslatorDefinedObject rcdMeasurement1 = new Mi3309TranslatorDefinedObject(new List<int> { 4 }, new List<int> { 0 }, 159, "RCD")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    // Field +4 is stored twice, translated without a unit, as parameters 21 and
                    // 157. HandleRcdParam7 reads the same field again to decide which results to
                    // emit.
                    var testType = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(21, testType, true, true, false));
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(157, testType, true, true, false));
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    // GetParameter runs with its defaults here: no translation, skipped when
                    // empty, unit appended.
                    AddParameterToMeasurement(((IciSingleTest) measurement).Measurement, GetParameter(75, limit));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                    AddParameterToMeasurement(((IciSingleTest) measurement).Measurement, GetParameter(76, solidBagReally));
                    // Adds the RCD results from field +7, keyed by fields +4 and +6. It works on
                    // the measurement already cast from the test.
                    HandleRcdParam7(baseObject, dataIn, ((IciSingleTest)measurement).Measurement, errors);
                }
            };
            DefinedObjects.Add(rcdMeasurement1);

            // Second RCD entry, selected by DataDisplayFunctionId 160 when field 5 is "0". Its
            // delegate body is the same as the 159 entry's.
            Mi3309TranslatorDefinedObject rcdMeasurement2 = new Mi3309TranslatorDefinedObject(new List<int> { 4 }, new List<int> { 0 }, 160, "RCD")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var testType = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(21, testType, true, true, false));
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(157, testType, true, true, false));
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(75, limit));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(76, solidBagReally));
                    HandleRcdParam7(baseObject, dataIn, ((IciSingleTest) measurement).Measurement, errors);
                }
            };
            DefinedObjects.Add(rcdMeasurement2);

            // Function 17, sub-function 0: parameter 69 at +2 with unit decoding, then results 79
            // and 159 from +3 and +4.
            Mi3309TranslatorDefinedObject loadPower = new Mi3309TranslatorDefinedObject(new List<int> { 17 }, new List<int> { 0 }, 88, "LoadPower")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(79, dataIn[baseObject.PossitionIndexes.IndexOffset + 3], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(159, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], false, true));
                }
            };
            DefinedObjects.Add(loadPower);

            // Function 8, sub-function 0. The result id depends on a feeding-type field rather
            // than being fixed.
            Mi3309TranslatorDefinedObject measCurrent = new Mi3309TranslatorDefinedObject(new List<int> { 8 }, new List<int> { 0 }, 150, "CurrentTest")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    // A record of eight or fewer fields is rejected. The delegate adds a
                    // MeasurementNotCompatible error and returns before any field is read, so the
                    // measurement stays without parameters, limits or results.
                    if (dataIn.Length <= 8)
                    {
                        errors.Add(new MeasurementTranslateError(ErrorType.MeasurementNotCompatible,
                                                "Old measurement!"));
                        return;
                    }

                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(42, limit, false, true));
                    var solidBagReally = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(69, solidBagReally, false, true));
                    var feedingType = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    var measValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    // Field +5 chooses the result id for the value at +4. For example, "1" stores
                    // the value as result 149. Any value other than "0", "1" or "2" adds no result
                    // at all.
                    if (feedingType == "0")
                        AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(153, measValue, false, true));
                    else if (feedingType == "1")
                        AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(149, measValue, false, true));
                    else if (feedingType == "2")
                        AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(154, measValue, false, true));
                    // The same +5 field is also stored, translated and without a unit, as
                    // parameter 225.
                    var max = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(225, max, true, true, false));
                }
            };
            DefinedObjects.Add(measCurrent);

            // Function 19, sub-function 0: limit 124 at +2, then result 385 translated from +3,
            // followed by results 115, 1, 2 and 3 from +4 to +7.
            Mi3309TranslatorDefinedObject autoTest = new Mi3309TranslatorDefinedObject(new List<int> { 19 }, new List<int> { 0 }, 184, "CurrentTest")
            {
                TranslateFunction = delegate (TranslatorDefinedObject baseObject, int? protVer, IciTest measurement, string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
                {
                    var limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(124, limit, false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(385, dataIn[baseObject.PossitionIndexes.IndexOffset + 3], true, true, false));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(115, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(1, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(2, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], false, true));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(3, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], false, true));
                }
            };
            DefinedObjects.Add(autoTest);
        }

        /// <summary>
        /// Adds the RCD results held in field +7, a comma-separated list. The ids come from field
        /// +4, one of "0", "180", "0,180" or "AUTO", and from the multiplier string at +6. Example:
        /// +4 = "180", +6 = "x5", +7 = "12.3" builds key "180_x5", maps it to "120"... correction,
        /// to "121", and adds result 121 with value "12.3". Any other +4 value adds nothing. An
        /// unknown multiplier makes the Dictionary indexer throw KeyNotFoundException. Results skip
        /// empties and are not unit-decoded.
        /// </summary>
        private static void HandleRcdParam7(TranslatorDefinedObject baseObject, string[] dataIn, IciMeasurement measurement, List<MeasurementTranslateError> errors)
        {
            var typeString = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
            var transponderStr = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
            // Maps phase plus multiplier to a result id stored as text, which the callers pass to
            // int.Parse.
            var param7IdDict = new Dictionary<string, string>
                {
                    {"0_x1", "116"},
                    {"0_x5", "120"},
                    {"0_x1/2", "122"},
                    {"180_x1", "117"},
                    {"180_x5", "121"},
                    {"180_x1/2", "123"}
                };
            // Result ids used positionally in AUTO mode: value i goes to results[i]. A seventh
            // value would index past this array and throw IndexOutOfRangeException.
            var results = new[] { "116", "117", "120", "121", "122", "123" };
            // Split always yields at least one element, so values[0] exists. For "0,180", however,
            // values[1] exists only if field +7 contains a comma.
            var values = dataIn[baseObject.PossitionIndexes.IndexOffset + 7].Split(',');
            
            // A single phase uses just the first value, even if the field holds several.
            if (typeString.Equals("180") || typeString.Equals("0"))
            {
                AddResultToMeasurement(measurement,
                    GetResult(int.Parse(param7IdDict[typeString + "_" + transponderStr]), values[0], false, true, false));
            }
            else if (typeString.Equals("0,180"))
            {
                AddResultToMeasurement(measurement,
                    GetResult(int.Parse(param7IdDict["0_" + transponderStr]), values[0], false, true, false));
                AddResultToMeasurement(measurement,
                    GetResult(int.Parse(param7IdDict["180_" + transponderStr]), values[1], false, true, false));
            }
            else if (typeString.Equals("AUTO"))
            {
                // Adds one result per value in list order, so "a,b,c" gives results 116, 117 and
                // 120.
                for (int i = 0; i < values.Length; i++)
                {
                    AddResultToMeasurement(measurement,
                    GetResult(int.Parse(results[i]), values[i], false, true, false));
                }
            }
        }

        /// <summary>
        /// Null means GetParameter skipped the field, so nothing is added; the measurement's list
        /// is not touched.
        /// </summary>
        private static void AddParameterToMeasurement(IciMeasurement measurement, IciBaseParameterWithGeneralValue param)
        {
            if (param == null)
                return;

            measurement.Parameters.Add(param);
        }

        /// <summary>
        /// Null means GetResult skipped the field; the result is then left out instead of being
        /// stored empty.
        /// </summary>
        private static void AddResultToMeasurement(IciMeasurement measurement, IciMeasurementResult result)
        {
            if (result == null)
                return;

            measurement.Results.Add(result);
        }

        /// <summary>
        /// Null means GetLimit skipped the field; the limit is then left out.
        /// </summary>
        private static void AddLimitsToMeasurement(IciMeasurement measurement, IciMeasurementLimit limit)
        {
            if (limit == null)
                return;

            measurement.Limits.Add(limit);
        }

        /// <summary>
        /// Builds a parameter from a raw field through GetModifiedString, or returns null when that
        /// method skips the value. IsValueWithUnit records whether a unit was appended. A failure
        /// is written to the console and rethrown unchanged, so callers still see the original
        /// exception.
        /// </summary>
        private static IciBaseParameterWithGeneralValue GetParameter(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
        {
            try
            {
                var valWithUnit = GetModifiedString(entityId, value, TranslatingEntityType.MeasParameter, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
                if (valWithUnit == null)
                    return null;

                // The stored value is trimmed after GetModifiedString returns, which also removes
                // whitespace around a translated value.
                var param = new IciBaseParameterWithGeneralValue(entityId, valWithUnit.Trim())
                {
                    BoolDefines = { IsValueWithUnit = unitDecoding }
                };
                return param;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Same construction as GetParameter, for results. When a debugger is attached, a null or
        /// empty input halts there before the value is processed; without a debugger the check has
        /// no effect.
        /// </summary>
        private static IciMeasurementResult GetResult(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
        {
            if (string.IsNullOrEmpty(value) && Debugger.IsAttached)
                Debugger.Break();

            var valWithUnit = GetModifiedString(entityId, value, TranslatingEntityType.Result, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
            if (valWithUnit == null)
                return null;

            var res = new IciMeasurementResult(entityId, valWithUnit.Trim())
            {
                BoolDefines = { IsValueWithUnit = unitDecoding }
            };
            return res;
        }

        /// <summary>
        /// Same construction as GetParameter, for limits, except that the value is stored as
        /// returned, without the Trim the other two builders apply.
        /// </summary>
        private static IciMeasurementLimit GetLimit(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
        {
            var valWithUnit = GetModifiedString(entityId, value, TranslatingEntityType.Limit, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
            if (valWithUnit == null)
                return null;

            var lim = new IciMeasurementLimit(entityId, valWithUnit)
            {
                BoolDefines = { IsValueWithUnit = unitDecoding }
            };
            return lim;
        }

        /// <summary>
        /// Passes the raw field through TranslatingRulesCheck.ReplaceEncodedValues before any
        /// translation or unit handling.
        /// </summary>
        private static string GetDecodedValue(string value)
        {
            var val = TranslatingRulesCheck.ReplaceEncodedValues(value);
            return val;
        }

        /// <summary>
        /// Shared pipeline for all three builders. In order, it returns null early if the value is
        /// skippable and skipping is allowed, decodes encoded values, and optionally maps the
        /// trimmed value through the dictionary for this family and entity id. A null or empty
        /// mapping returns null. Finally, if unit decoding is on, it appends the entity's coded
        /// unit and normalises the result through ValueAndUnitHandler. The family selects which
        /// info list supplies the unit.
        /// </summary>
        private static string GetModifiedString(int entityId, string value, TranslatingEntityType translatorFamilly, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
        {
            var valWithUnit = value;

            if (canBeskipedOnEmpty)
            {
                // The skip check runs on the raw field before decoding, so a field that is empty
                // only after decoding is not skipped here.
                if (TranslatingRulesCheck.CanBeSkipedOnEmpty(valWithUnit))
                    return null;
            }

            valWithUnit = GetDecodedValue(valWithUnit);
            if (toBeTranslated)
            {
                valWithUnit = valWithUnit.Trim();
                // An empty trimmed value bypasses the dictionary lookup and goes on unchanged, so
                // it never triggers a failed lookup.
                if (!TranslatingRulesCheck.IsEmpty(valWithUnit))
                {
                    var spRes = PropertiesTranslatorDictionaries.GetByFamilyAndId(translatorFamilly, Convert.ToInt32(entityId));
                    // Indexes the dictionary with the exact trimmed value, so the field must match
                    // a key for this family and id.
                    valWithUnit = spRes.Dictionary[valWithUnit];
                    if (string.IsNullOrEmpty(valWithUnit))
                        return null;
                }
            }
            if (unitDecoding)
            {
                switch (translatorFamilly)
                {
                    case TranslatingEntityType.MeasParameter:
                    {
                        // First throws InvalidOperationException if no parameter info has this id,
                        // so every id used with unit decoding must exist in the list. The branches
                        // for the other two families below work the same way, against their own
                        // lists.
                        var unitCo = DataDisplayInfos.MeasurementParameterInfoList
                            .First(x => x.Id == entityId).Unit;
                        // "N/A" marks a unitless entity, for which the value is passed to
                        // GetDataValueWithUnit as it is.
                        if (unitCo.CodedValue != "N/A")
                            valWithUnit += unitCo.CodedValue;
                        valWithUnit = ValueAndUnitHandler.GetDataValueWithUnit(valWithUnit);
                    }
                        break;

                    case TranslatingEntityType.Limit:
                    {
                        var unitCo = DataDisplayInfos.MeasurementResultLimitInfoList
                            .First(x => x.Id == entityId).Unit;
                        if (unitCo.CodedValue != "N/A")
                            valWithUnit += unitCo.CodedValue;
                        valWithUnit = ValueAndUnitHandler.GetDataValueWithUnit(valWithUnit);
                    }
                        break;

                    case TranslatingEntityType.Result:
                    {
                        var unitCo = DataDisplayInfos.MeasurementResultInfoList
                            .First(x => x.Id == entityId).Unit;
                        if (unitCo.CodedValue != "N/A")
                            valWithUnit += unitCo.CodedValue;
                        valWithUnit = ValueAndUnitHandler.GetDataValueWithUnit(valWithUnit);
                    }
                        break;
                }
            }

            return valWithUnit;
        }

        /// <summary>
        /// Entry point. Fills the table on first call, reads function id from field 1 and
        /// sub-function id from field 2, and finds the entries matching both. Non-numeric ids make
        /// int.Parse throw. No match, an unresolved RCD case, or any other multiple match ends in
        /// the exception at the bottom. The protocol-version argument passed to TranslateFromString
        /// is always null here.
        /// </summary>
        public static IciTest TranslateString(string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
        {
            // The table is built lazily: the first call on an empty list populates it, and every
            // later call reuses it.
            if (!DefinedObjects.Any())
                CreateTranslatorList();

            var measId = int.Parse(dataIn[1]);
            var subMeasId = int.Parse(dataIn[2]);

            var testType = ToggleState.Disabled;

            // Only ids 12 and 13 request ToggleState.Enabled. Their delegates cast the test to
            // IciPredefinedInspection, and all other ids go in with Disabled.
            if (measId == 12 || measId == 13) //IDs for IciPredefinedInspection parent
                testType = ToggleState.Enabled;

            // An entry matches when its function-id list contains measId and its sub-function-id
            // list contains subMeasId; ToList keeps every match so the count can be checked.
            var functions = DefinedObjects.Where(x => x.FunctionIds.Contains(measId) && x.SubFunctionIds.Contains(subMeasId)).ToList();
            
            if (functions.Count == 1)
                return functions[0].TranslateFromString(dataIn, null, masterRegion, childRegionMask, errors, testType);
            
            // Function 4, sub-function 0 is the one pair shared by two entries. Field 5 chooses
            // between them: "0" selects the 160 entry and "1" the 159 entry. Single throws if that
            // number is not present exactly once among the matches.
            if (measId == 4 && subMeasId == 0)
            {
                if (dataIn[5].Equals("0"))
                    return functions.Single(x => x.DataDisplayFunctionId == 160).TranslateFromString(dataIn, null, masterRegion, childRegionMask, errors, testType);
                else if (dataIn[5].Equals("1"))
                    return functions.Single(x => x.DataDisplayFunctionId == 159).TranslateFromString(dataIn, null, masterRegion, childRegionMask, errors, testType);
            }
            
            // Reached for zero matches, for several matches outside function 4 and sub-function 0,
            // and for an RCD record whose field 5 is neither "0" nor "1". The message carries both
            // parsed ids.
            throw new Exception(string.Format("TranslateString::failure:: Fid:{0}, Sfid:{1}", measId, subMeasId));
        }
    }
}
