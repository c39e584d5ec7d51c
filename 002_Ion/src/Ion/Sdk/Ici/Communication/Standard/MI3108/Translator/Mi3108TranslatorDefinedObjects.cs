/*
 * Turns one instrument record, already split into string fields, into an IciTest, and combines
 * several translated measurements into one auto test. TranslateString fills a static table of
 * Mi3102TranslatorDefinedObject entries on first use and picks the single entry whose FunctionIds
 * contains dataIn[1] and whose SubFunctionIds contains dataIn[2]. That entry's TranslateFunction
 * lambda reads fields at fixed offsets from PossitionIndexes.IndexOffset and turns them into
 * parameters, limits, results and graphs. GetParameter, GetResult and GetLimit forward to
 * Mi3102TranslatorDefinedObjects, and local Add wrappers reject a second item with an id already
 * present. PV records share helpers for the module block, the measurement settings and the t-cell
 * results, whose field positions chain on from one another. TranslateToAutoTest copies chosen
 * items from a list of translated measurements into one new measurement, following a static
 * autotest definition that is also built on first use.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3108.Translator
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
    using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
    using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
    using Ion.Sdk.Ici.Data.Common;
    using Ion.Sdk.Ici.Data.Measurements;
    using Ion.Sdk.Ici.Data.Modules;
    using Ion.Sdk.Ici.Data.Tests;
    using Ion.Sdk.Ici.Data.VintageGenObjects;

    /// <summary>
    /// All members are static: two lookup tables that are filled on demand, plus the helpers their
    /// lambdas call. No state belongs to an instance.
    /// </summary>
    internal class Mi3108TranslatorDefinedObjects
    {
        /// <summary>
        /// The defined objects list
        /// to be filled in the CreateTanslatorList function
        /// </summary>
        private static readonly List<TranslatorDefinedObject> DefinedObjects = new ();

        /// <summary>
        /// Fills the defined object list, DefinedObjects
        /// </summary>
        private static void CreateTranslatorList()
        {
            #region BASIC MEASUREMENT
            #region ID = 0x6B DESCRIPTION = 'VOLTAGE'
            // Every block below follows the same pattern: build an entry from two id lists, an
            // entity id and a description, attach a TranslateFunction lambda, then append the
            // entry to DefinedObjects. TranslateString demands exactly one entry whose FunctionIds
            // contains dataIn[1] and whose SubFunctionIds contains dataIn[2]. A new entry whose
            // ids collide with an existing one therefore makes every record with the colliding
            // pair throw.
            var def_0x6B = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Continuity },
                new List<int> { 0, 1, 2 },
                (int)Mi3102MeasurementEntity.Voltage,
                "VOLTAGE");
            // Fields are read from IndexOffset+2 upward, while dataIn[1] and dataIn[2] hold the
            // ids TranslateString parsed. Each Add call rejects a second item whose id is already
            // on the measurement, so each id may be produced at most once per record. Fields +2 to
            // +7 are all read, so the array needs at least IndexOffset+8 elements.
            def_0x6B.TranslateFunction = (baseObject, protVer, measurement, dataIn, masterRegion, childRegionMask, errors) =>
                {
                    // sub measurement_id
                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(158, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: false));

                    // polarity
                    var polarity = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    // Polarity is stored as translated result 8 with unit decoding off. Its raw
                    // text also decides which result ids the three phase voltages below are
                    // written to.
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(8, polarity, toBeTranslated: true, unitDecoding: false));

                    // volatage between:     L1-PE
                    var value = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    // A polarity of "0" sends the L1 voltage to result 1, and "1" or "2" sends it
                    // to result 5. Any other polarity stores no L1 voltage at all, although field
                    // +4 is still read.
                    if (polarity == "0")
                    {
                        AddResultToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetResult(1, value, toBeTranslated: false));
                    }
                    else if (polarity == "1" || polarity == "2")
                    {
                        AddResultToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetResult(5, value, toBeTranslated: false));
                    }

                    // volatage between:     L2-PE
                    value = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    // Same polarity split for L2: "0" gives result 2, "1" or "2" gives result 6,
                    // and anything else gives nothing.
                    if (polarity == "0")
                    {
                        AddResultToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetResult(2, value, toBeTranslated: false));
                    }
                    else if (polarity == "1" || polarity == "2")
                    {
                        AddResultToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetResult(6, value, toBeTranslated: false));
                    }

                    // volatage between:     L3-PE
                    value = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                    // Same polarity split for L3: "0" gives result 3, "1" or "2" gives result 7.
                    // The PE-N value that follows is written as result 4 whatever the polarity.
                    if (polarity == "0")
                    {
                        AddResultToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetResult(3, value, toBeTranslated: false));
                    }
                    else if (polarity == "1" || polarity == "2")
                    {
                        AddResultToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetResult(7, value, toBeTranslated: false));
                    }

                    // volatage between:     PE-N
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(4, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], toBeTranslated: false));
                };

            // Appending is the only registration step. An entry that is built but not added is
            // never found by TranslateString.
            DefinedObjects.Add(def_0x6B);
            #endregion

            #region ID = 0x6C DESCRIPTION = 'ZLINE'
            // Describes the ZLINE record. Its lambda reads fields +2 to +8 and decides both
            // parameter 166 and the limits from the child region mask.
            var def_0x6C = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Voltage },
                new List<int> { 0, 10, 11, 12, 13, 14, 15 },
                (int)Mi3102MeasurementEntity.ZLine,
                "ZLINE");
            // Parameters 108, 28 and 29 come from fields +2 to +4. Field +3 loses trailing 'A'
            // characters and field +4 loses trailing 's' characters before conversion, so "16A"
            // becomes "16" and "0.4s" becomes "0.4". Field +5 can become limit 13, limit 14, both
            // or neither, depending on the mask.
            def_0x6C.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x6C, childRegionMask_0x6C, errors) =>
                {
                    // sub measurement_id
                    string subMeasId = dataIn[2];
                    // The test (2048 & mask) == mask holds only when every bit set in the mask is
                    // also set in 2048, so only masks 0 and 2048 pass. Parameter 166 is then
                    // written for sub ids of 10 or more. Convert.ToInt32 throws FormatException on
                    // a non-numeric sub id.
                    if ((2048 & childRegionMask_0x6C) == childRegionMask_0x6C)
                    {
                        // addEn = --
                        if (Convert.ToInt32(subMeasId) >= 10)
                        {
                            // The sub id itself becomes the value of translated parameter 166,
                            // with unit decoding off.
                            AddParameterToMeasurement(
                                    ((IciSingleTest)(IciTest)measurement).Measurement,
                                    GetParameter(166, subMeasId, toBeTranslated: true, unitDecoding: false));
                        }
                    }

                    // addEn = L2 L3
                    var par = GetParameter(108, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true);
                    // GetParameter is declared to return null. In that case nothing is handed on
                    // for parameter 108.
                    if (par is not null)
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, par);
                    }

                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(28, dataIn[baseObject.PossitionIndexes.IndexOffset + 3].TrimEnd('A'), toBeTranslated: false));
                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(29, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].TrimEnd('s'), toBeTranslated: false));

                    // One field feeds whichever of limits 13 and 14 the mask allows, so the same
                    // text may be stored under both ids.
                    var value = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    // 4060 has bits 4, 8, 16, 64, 128, 256, 512, 1024 and 2048 set, and 34 has
                    // bits 2 and 32 set. Each test passes for masks made only of its own bits. The
                    // two ifs are independent here: mask 0 passes both and writes limits 13 and
                    // 14, mask 4 gives only 13, mask 2 gives only 14, and mask 1 gives neither.
                    if ((4060 & childRegionMask_0x6C) == childRegionMask_0x6C)
                    {
                        AddLimitsToMeasurement(
                                ((IciSingleTest)(IciTest)measurement).Measurement,
                                GetLimit(13, value, toBeTranslated: false));
                    }

                    if ((34 & childRegionMask_0x6C) == childRegionMask_0x6C)
                    {
                        AddLimitsToMeasurement(
                                ((IciSingleTest)(IciTest)measurement).Measurement,
                                GetLimit(14, value, toBeTranslated: false));
                    }

                    // Fields +6 and +7 become results 205 and 34 whatever the mask is.
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(205, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));

                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(34, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], toBeTranslated: false));

                    // phase angle only if not present InvaliExEnum_Angle (!) string
                    string phaseAngle = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                    // Field +8 is read before this test, so records for this entry need at least
                    // IndexOffset+9 elements even when result 263 is left out.
                    if (!phaseAngle.StartsWith("!"))
                    {
                        AddResultToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetResult(263, phaseAngle, toBeTranslated: false));
                    }
                };

            DefinedObjects.Add(def_0x6C);
            #endregion

            #region ID = 0x64 DESCRIPTION = 'dU'
            // Describes the dU record. It shares the ZLINE layout up to field +7 and adds THD and
            // Udc fields after it.
            var def_0x64 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Voltage },
                new List<int> { 1, 16, 17, 18, 19, 20, 21 },
                (int)Mi3102MeasurementEntity.DU,
                "dU");
            // Reads fields +2 to +10, so a record needs at least IndexOffset+11 elements. The
            // limit and the THD result from +8 and +9 lose a trailing '%' before conversion, so
            // "5%" becomes "5".
            def_0x64.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x64, childRegionMask_0x64, errors) =>
                {
                    // sub measurement_id
                    string subMeasId = dataIn[2];
                    // Same subset test as ZLINE: only masks 0 and 2048 pass. For this entry's sub
                    // ids 16 to 21, parameter 166 is written whenever the mask passes. Sub id 1
                    // never writes it.
                    if ((2048 & childRegionMask_0x64) == childRegionMask_0x64)
                    {
                        // addEn = --
                        if (Convert.ToInt32(subMeasId) >= 10)
                        {
                            AddParameterToMeasurement(
                                    ((IciSingleTest)(IciTest)measurement).Measurement,
                                    GetParameter(166, subMeasId, toBeTranslated: true, unitDecoding: false));
                        }
                    }

                    // addEn = L2 L3
                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(108, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true));

                    // addEn = PE N
                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(28, dataIn[baseObject.PossitionIndexes.IndexOffset + 3].TrimEnd('A'), toBeTranslated: false));

                    // Parameters 108, 28 and 29 are added here without a null guard. A null from
                    // GetParameter reaches the Mi3102 add method unchecked.
                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(29, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].TrimEnd('s'), toBeTranslated: false));

                    // Limits 13 and 14 come from field +5 only for sub id "1". For any other sub
                    // id, field +5 is not read at all.
                    if (subMeasId == "1")
                    {
                        var value = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                        // The two tests are independent, as in ZLINE. Mask 0 writes both limits,
                        // mask 34 writes only limit 14 because 34 shares no bit with 4060, and
                        // mask 4 writes only limit 13.
                        if ((4060 & childRegionMask_0x64) == childRegionMask_0x64)
                        {
                            AddLimitsToMeasurement(
                                    ((IciSingleTest)(IciTest)measurement).Measurement,
                                    GetLimit(13, value, toBeTranslated: false));
                        }

                        if ((34 & childRegionMask_0x64) == childRegionMask_0x64)
                        {
                            AddLimitsToMeasurement(
                                    ((IciSingleTest)(IciTest)measurement).Measurement,
                                    GetLimit(14, value, toBeTranslated: false));
                        }
                    }

                    // value1
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(205, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));

                    // value2
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(34, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], toBeTranslated: false));

                    // limit THD
                    AddLimitsToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetLimit(16, dataIn[baseObject.PossitionIndexes.IndexOffset + 8].TrimEnd('%'), toBeTranslated: false));

                    // THD
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(41, dataIn[baseObject.PossitionIndexes.IndexOffset + 9].TrimEnd('%'), toBeTranslated: false));

                    // Udc
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(35, dataIn[baseObject.PossitionIndexes.IndexOffset + 10], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x64);
            #endregion

            #region ID = 0x6E DESCRIPTION = 'CONTINUITY'
            // Describes the CONTINUITY record, which has two fields after the header.
            var def_0x6E = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.TestPE },
                new List<int> { 0 },
                (int)Mi3102MeasurementEntity.Ground,
                "CONTINUITY");
            // Limit 3 is read from field +2 and result 21 from field +3, both without translation.
            def_0x6E.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x6E, childRegionMask_0x6E, errors) =>
                {
                    // limits
                    AddLimitsToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetLimit(3, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: false));

                    // RPE
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(21, dataIn[baseObject.PossitionIndexes.IndexOffset + 3], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x6E);
            #endregion

            #region ID = 0x74 DESCRIPTION = 'RING_CONTINUITY'
            // Describes the RING_CONTINUITY record with seven resistance fields.
            var def_0x74 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.TestPE_b },
                new List<int> { 0, 1 },
                (int)Mi3102MeasurementEntity.RingLowOhm,
                "RING_CONTINUITY");
            // The sub id from dataIn[2] is stored as translated parameter 25. Fields +2 to +8 then
            // map in order to results 97, 99, 101, 107, 108, 103 and 105. The ids follow field
            // position, not numeric order.
            def_0x74.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x74, childRegionMask_0x74, errors) =>
                {
                    // sub measurement_id
                    string subMeasId = dataIn[2];
                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(25, subMeasId, toBeTranslated: true, unitDecoding: false));

                    // RPE-1
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(97, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: false));

                    // RPE-2
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(99, dataIn[baseObject.PossitionIndexes.IndexOffset + 3], toBeTranslated: false));

                    // RPE-3
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(101, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], toBeTranslated: false));

                    // RPE-4
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(107, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], toBeTranslated: false));

                    // RPE-5
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(108, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));

                    // RPE-6
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(103, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], toBeTranslated: false));

                    // RPE-7
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(105, dataIn[baseObject.PossitionIndexes.IndexOffset + 8], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x74);
            #endregion

            #region ID = 0x77 DESCRIPTION = 'LOW_OHM'
            // Describes the LOW_OHM record, which is selected by the same function as CONTINUITY
            // but by different sub ids.
            var def_0x77 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.TestPE },
                new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 },
                (int)Mi3102MeasurementEntity.RLowOhm,
                "LOW_OHM");
            // Uses the CONTINUITY positions for limit 3 and result 21. It adds parameter 56 from
            // the sub id and results 22 and 23 from fields +4 and +5.
            def_0x77.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x77, childRegionMask_0x77, errors) =>
                {
                    // sub measurement_id
                    string subMeasId = dataIn[2];
                    AddParameterToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetParameter(56, subMeasId, toBeTranslated: true, unitDecoding: false));

                    // limits ...
                    AddLimitsToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetLimit(3, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: false));

                    // RPE
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(21, dataIn[baseObject.PossitionIndexes.IndexOffset + 3], toBeTranslated: false));

                    // I
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(22, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], toBeTranslated: false));

                    // t
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(23, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x77);
            #endregion

            #region ID = 0x6F DESCRIPTION = 'EARTH_3W'
            // Describes the EARTH_3W record.
            var def_0x6F = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.TestPE_c },
                new List<int> { 0 },
                (int)Mi3102MeasurementEntity.REARTH,
                "EARTH_3W");
            // Field +2 is not read. Limit 8 starts at +3 and is followed by results 43, 44 and 45
            // at +4 to +6.
            def_0x6F.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x6F, childRegionMask_0x6F, errors) =>
                {
                    // limits ...
                    AddLimitsToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetLimit(8, dataIn[baseObject.PossitionIndexes.IndexOffset + 3], toBeTranslated: false));

                    // REH
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(43, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], toBeTranslated: false));

                    // REHC
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(44, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], toBeTranslated: false));

                    // REE
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(45, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x6F);
            #endregion

            #region ID = 0x70 DESCRIPTION = '2CLAMP'
            // Describes the 2CLAMP record, which reuses the EARTH_3W positions.
            var def_0x70 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.TestPE_c },
                new List<int> { 2 },
                (int)Mi3102MeasurementEntity.REARTH2C,
                "2CLAMP");
            // Only limit 8 at +3 and result 43 at +4 are read. Anything after +4 is ignored.
            def_0x70.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x70, childRegionMask_0x70, errors) =>
                {
                    // limits ...
                    AddLimitsToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetLimit(8, dataIn[baseObject.PossitionIndexes.IndexOffset + 3], toBeTranslated: false));

                    // REH
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(43, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x70);
            #endregion

            #region ID = 0x71 DESCRIPTION = 'RO'
            // Describes the RO record, whose distance field carries its own unit.
            var def_0x71 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.TestPE_c },
                new List<int> { 3 },
                (int)Mi3102MeasurementEntity.DistanceToEarthElectrode,
                "RO");
            // Field +2 is skipped, and fields +3 to +6 are read. Results 44 and 45 reuse the ids
            // that EARTH_3W uses for its last two results.
            def_0x71.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x71, childRegionMask_0x71, errors) =>
                {
                    // distance input in meters (EM)
                    // handled 2 inputs wit the same meaning: m or ft
                    var value = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    // The ending of the distance text decides which parameters are written. A
                    // value ending in "m" writes unit parameter 178 as "m" and the number, with
                    // every 'm' removed, as parameter 23; "20m" gives 178 = "m" and 23 = "20". A
                    // value ending in "ft" writes 178 as "ft" and parameter 24. Any other ending
                    // writes neither.
                    if (value.EndsWith("m"))
                    {
                        // DISTANCE_UNITS
                        AddParameterToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetParameter(178, "m", toBeTranslated: false, unitDecoding: false));

                        // DISTANCE
                        AddParameterToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetParameter(23, value.Replace("m", string.Empty), toBeTranslated: false));
                    }
                    else if (value.EndsWith("ft"))
                    {
                        // DISTANCE_UNITS
                        AddParameterToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetParameter(178, "ft", toBeTranslated: false, unitDecoding: false));

                        // DISTANCE
                        AddParameterToMeasurement(
                            ((IciSingleTest)(IciTest)measurement).Measurement,
                            GetParameter(24, value.Replace("m", string.Empty), toBeTranslated: false));
                    }

                    // rho_E
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(46, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].Replace("#S258m", string.Empty), toBeTranslated: false));

                    // REE
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(44, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], toBeTranslated: false));

                    // ZE
                    AddResultToMeasurement(
                        ((IciSingleTest)(IciTest)measurement).Measurement,
                        GetResult(45, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x71);
            #endregion

            #region ID = 0x63 DESCRIPTION = 'RCD_Uc'
            // Describes the RCD_Uc record.
            var def_0x63 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Rcd },
                new List<int> { 4, 10, 11, 12 },
                (int)Mi3102MeasurementEntity.Rcd_Uc,
                "RCD_Uc");
            // Reads fields +2 to +7. Field +3 goes to the shared Mi3102 RCD helper, whose returned
            // RcdTemp steers how field +2 is stored.
            def_0x63.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x63, childRegionMask_0x63, errors) =>
                {
                    // This is a plain bit test, unlike the subset tests in the voltage entries.
                    // With bit 2048 set, parameter 166 gets the fixed text "L1/PE" untranslated.
                    // Otherwise parameter 233 gets the same text with canBeskipedOnEmpty set to
                    // false.
                    if ((childRegionMask_0x63 & 2048) == 2048)
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(166, "L1/PE", toBeTranslated: false, unitDecoding: false));
                    }
                    else
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(233, "L1/PE", canBeskipedOnEmpty: false, unitDecoding: false));
                    }

                    // The helper also receives the measurement. Any parameters it writes count
                    // toward the duplicate checks that follow.
                    RcdTemp st = Mi3102TranslatorDefinedObjects.WriteRCDParams_131_17_238(dataIn[baseObject.PossitionIndexes.IndexOffset + 3], ((IciSingleTest)(IciTest)measurement).Measurement);
                    // Field +2 becomes translated parameter 239 when it contains '/', when the
                    // RcdTemp Tip equals "EV" or when its Selektivnost contains "EV". Otherwise it
                    // becomes parameter 15 with the default GetParameter flags. A field such as
                    // "a/b" therefore always takes the 239 path.
                    if (dataIn[baseObject.PossitionIndexes.IndexOffset + 2].Contains("/") || st.Tip.Equals("EV") || st.Selektivnost.Contains("EV"))
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(239, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true, unitDecoding: false));
                    }
                    else
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(15, dataIn[baseObject.PossitionIndexes.IndexOffset + 2]));
                    }

                    // Limit 6 comes from field +4, and results 114 and 115 from fields +5 and +6.
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(6, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], toBeTranslated: false));
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(114, dataIn[baseObject.PossitionIndexes.IndexOffset + 5], toBeTranslated: false));
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(115, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));
                    var res325Value = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                    // A field +7 starting with '!' is dropped. Any other text becomes result 318.
                    if (!res325Value.StartsWith("!"))
                    {
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(318, res325Value, toBeTranslated: false));
                    }
                };

            DefinedObjects.Add(def_0x63);
            #endregion

            #region ID = 0x65 DESCRIPTION = 'RCD_Auto'
            // Describes the RCD_Auto record, which has a block of ten consecutive results.
            var def_0x65 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Rcd },
                new List<int> { 3, 19, 20, 21 },
                (int)Mi3102MeasurementEntity.Rcd_Auto,
                "RCD_Auto");
            // Reads fields +2 to +15, and +16 and +17 for longer arrays. Parameter handling for
            // 166 and 233 and for field +2 matches the other RCD entries.
            def_0x65.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x65, childRegionMask_0x65, errors) =>
                {
                    // The sub id is parsed again from dataIn[2]. Convert.ToInt32 throws
                    // FormatException on non-numeric text.
                    int subFunctId = Convert.ToInt32(dataIn[2]);
                    // The sub id and both masks go to ManageParameter_166_233 before the RCD
                    // parameters are written, so its output is checked first for duplicates.
                    Mi3108TranslatorDefinedObjects.ManageParameter_166_233(subFunctId, masSimTest_0x65, childRegionMask_0x65, (IciSingleTest)(IciTest)measurement);
                    RcdTemp st = Mi3102TranslatorDefinedObjects.WriteRCDParams_131_17_238(dataIn[baseObject.PossitionIndexes.IndexOffset + 3], ((IciSingleTest)(IciTest)measurement).Measurement);
                    if (dataIn[baseObject.PossitionIndexes.IndexOffset + 2].Contains("/") || st.Tip.Equals("EV") || st.Selektivnost.Contains("EV"))
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(239, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true, unitDecoding: false));
                    }
                    else
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(15, dataIn[baseObject.PossitionIndexes.IndexOffset + 2]));
                    }

                    // TrimEnd and TrimStart with an empty array strip white space from both ends,
                    // so " 30 " becomes "30".
                    string limitValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 4].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(6, limitValue, toBeTranslated: false));
                    // dataInDispl walks fields +5 to +14 while id runs from 116 to 125. Each
                    // result id takes one field, ten fields in total.
                    int dataInDispl = 5;
                    for (int id = 116; id <= 125; id++)
                    {
                        string dataInValue = dataIn[baseObject.PossitionIndexes.IndexOffset + dataInDispl];
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(id, dataInValue, toBeTranslated: false));
                        dataInDispl++;
                    }

                    // Field +15 becomes result 114, the same id the other RCD entries use for
                    // their last value.
                    string resValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 15].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(114, resValue, toBeTranslated: false));
                    // The length test uses the whole array, not IndexOffset. An array of 20 or
                    // more elements makes fields +16 and +17 be read as results 373 and 374. With
                    // IndexOffset 0 these are indices 16 and 17.
                    if (dataIn.Length > 19)
                    {
                        string dataFor373 = dataIn[baseObject.PossitionIndexes.IndexOffset + 16].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(373, dataFor373, toBeTranslated: false));
                        string dataFor374 = dataIn[baseObject.PossitionIndexes.IndexOffset + 17].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(374, dataFor374, toBeTranslated: false));
                    }
                };

            DefinedObjects.Add(def_0x65);
            #endregion

            #region ID = 0x67 DESCRIPTION = 'RCD_I'
            // Describes the RCD_I record, which adds a phase sign parameter.
            var def_0x67 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Rcd },
                new List<int> { 2, 16, 17, 18 },
                (int)Mi3102MeasurementEntity.Rcd_I,
                "RCD_I");
            // Reads fields +2 to +8. The RcdTemp from field +3 supplies both the phase and the
            // type used for the 239/15 choice.
            def_0x67.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x67, childRegionMask_0x67, errors) =>
                {
                    int subFunctId = Convert.ToInt32(dataIn[2]);
                    Mi3108TranslatorDefinedObjects.ManageParameter_166_233(subFunctId, masSimTest_0x67, childRegionMask_0x67, (IciSingleTest)(IciTest)measurement);
                    RcdTemp st = Mi3102TranslatorDefinedObjects.WriteRCDParams_131_17_238(dataIn[baseObject.PossitionIndexes.IndexOffset + 3], ((IciSingleTest)(IciTest)measurement).Measurement);
                    // A Faza of "0°" writes parameter 21 as "(+)", and "180°" writes it as "(-)".
                    // Any other phase text adds no parameter 21.
                    if (st.Faza == "0°")
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(21, "(+)", toBeTranslated: false, unitDecoding: false));
                    }
                    else if (st.Faza == "180°")
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(21, "(-)", toBeTranslated: false, unitDecoding: false));
                    }

                    if (dataIn[baseObject.PossitionIndexes.IndexOffset + 2].Contains("/") || st.Tip.Equals("EV") || st.Selektivnost.Contains("EV"))
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(239, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true, unitDecoding: false));
                    }
                    else
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(15, dataIn[baseObject.PossitionIndexes.IndexOffset + 2]));
                    }

                    // Limit 6 comes from field +4, then results 31, 32, 29 and 114 come from
                    // fields +5 to +8, each with surrounding white space removed.
                    string limitValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 4].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(6, limitValue, toBeTranslated: false));
                    string measurementValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 5].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(31, measurementValue, toBeTranslated: false));
                    string angleValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 6].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(32, angleValue, toBeTranslated: false));
                    // The time field also loses trailing 's' characters after the white-space
                    // trim, so " 0.3s" becomes "0.3".
                    string timeValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 7].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>()).TrimEnd('s');
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(29, timeValue, toBeTranslated: false));
                    string resValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 8].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(114, resValue, toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x67);
            #endregion

            #region ID = 0x66 DESCRIPTION = 'RCD_t'
            // Describes the RCD_t record.
            var def_0x66 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Rcd },
                new List<int> { 1, 13, 14, 15 },
                (int)Mi3102MeasurementEntity.Rcd_t,
                "RCD_t");
            // Reads fields +2 to +7. Field +4 is a translated parameter here, which moves the
            // limit one position later than in RCD_I.
            def_0x66.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x66, childRegionMask_0x66, errors) =>
                {
                    int subFunctId = Convert.ToInt32(dataIn[2]);
                    // The same pass-through to the shared helper as RCD_Auto and RCD_I, so
                    // parameters 166 and 233 follow the same rules for all three.
                    Mi3108TranslatorDefinedObjects.ManageParameter_166_233(subFunctId, masSimTest_0x66, childRegionMask_0x66, (IciSingleTest)(IciTest)measurement);
                    RcdTemp st = Mi3102TranslatorDefinedObjects.WriteRCDParams_131_17_238(dataIn[baseObject.PossitionIndexes.IndexOffset + 3], ((IciSingleTest)(IciTest)measurement).Measurement);
                    if (st.Faza == "0°")
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(21, "(+)", toBeTranslated: false, unitDecoding: false));
                    }
                    else if (st.Faza == "180°")
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(21, "(-)", toBeTranslated: false, unitDecoding: false));
                    }

                    if (dataIn[baseObject.PossitionIndexes.IndexOffset + 2].Contains("/") || st.Tip.Equals("EV") || st.Selektivnost.Contains("EV"))
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(239, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true, unitDecoding: false));
                    }
                    else
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(15, dataIn[baseObject.PossitionIndexes.IndexOffset + 2]));
                    }

                    // Field +4 becomes translated parameter 19, and the limit moves to +5. Results
                    // 28 and 114 follow at +6 and +7.
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(19, dataIn[baseObject.PossitionIndexes.IndexOffset + 4], toBeTranslated: true));
                    string limitValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 5].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(6, limitValue, toBeTranslated: false));
                    string uRGValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 6].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(28, uRGValue, toBeTranslated: false));
                    string timeValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 7].TrimEnd(Array.Empty<char>()).TrimStart(Array.Empty<char>());
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(114, timeValue, toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x66);
            #endregion

            #region ID = 0x68 DESCRIPTION = 'ZLOOP'
            // Describes the ZLOOP record. Its lambda uses ZLINE's fields but chooses at most one
            // limit.
            var def_0x68 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.LoopImpedanceAndPSC },
                new List<int> { 1, 10, 11, 12 },
                (int)Mi3102MeasurementEntity.ZLoop,
                "ZLOOP");
            // Reads fields +2 to +7. Parameters 28 and 29 use the default GetParameter flags,
            // after trimming 'A' and 's' as in ZLINE.
            def_0x68.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x68, childRegionMask_0x68, errors) =>
                {
                    string subMeasId = dataIn[2];
                    // The && short-circuits, so for masks other than 0 and 2048 the sub id is not
                    // parsed at all.
                    if ((2048 & childRegionMask_0x68) == childRegionMask_0x68 && Convert.ToInt32(subMeasId) >= 10)
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(166, subMeasId, toBeTranslated: true, unitDecoding: false));
                    }

                    // L2 L3
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(108, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true));

                    // PE N
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(28, dataIn[baseObject.PossitionIndexes.IndexOffset + 3].TrimEnd('A')));

                    // PSC mA
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(29, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].TrimEnd('s')));
                    var value = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    // An if/else chain decides the limit, so at most one is written. Mask 0 passes
                    // the 4060 test first and gets only limit 13, whereas in ZLINE it gets both.
                    if ((4060 & childRegionMask_0x68) == childRegionMask_0x68)
                    {
                        AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(13, value, toBeTranslated: false));
                    }
                    else if ((34 & childRegionMask_0x68) == childRegionMask_0x68)
                    {
                        AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(14, value, toBeTranslated: false));
                    }

                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(205, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(34, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x68);
            #endregion

            #region ID = 0x69 DESCRIPTION = 'Zs_rcd'
            // Describes the Zs_rcd record. It is laid out like ZLOOP with one optional trailing
            // field.
            var def_0x69 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.LoopImpedanceAndPSC },
                new List<int> { 2, 13, 14, 15 },
                (int)Mi3102MeasurementEntity.Zs_rcd,
                "Zs_rcd");
            // Reads fields +2 to +7, and +8 when the array is long enough. Mask handling is the
            // same if/else chain as ZLOOP.
            def_0x69.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x69, childRegionMask_0x69, errors) =>
                {
                    string subMeasId = dataIn[2];
                    if ((2048 & childRegionMask_0x69) == childRegionMask_0x69 && Convert.ToInt32(subMeasId) >= 10)
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(166, subMeasId, toBeTranslated: true, unitDecoding: false));
                    }

                    // L1 L3
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(108, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true));

                    // PE N
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(28, dataIn[baseObject.PossitionIndexes.IndexOffset + 3].TrimEnd('A')));

                    // PSC mA
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(29, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].TrimEnd('s')));
                    var value = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    if ((4060 & childRegionMask_0x69) == childRegionMask_0x69)
                    {
                        AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(13, value, toBeTranslated: false));
                    }
                    else if ((34 & childRegionMask_0x69) == childRegionMask_0x69)
                    {
                        AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(14, value, toBeTranslated: false));
                    }

                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(205, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(34, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], toBeTranslated: false));

                    // user entered maximum disconnection time
                    if (dataIn.Length > (baseObject.PossitionIndexes.IndexOffset + 8 + 1))
                    {
                        // Reached only when the array holds at least IndexOffset+10 elements.
                        // Field +8 then becomes translated parameter 236. With IndexOffset 0, a
                        // 9-element record skips it and a 10-element record writes it.
                        string tdmax = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(236, tdmax, toBeTranslated: true));
                    }
                };

            DefinedObjects.Add(def_0x69);
            #endregion
            #endregion

            #region MEASUREMENT_X
            #region ID = 0x20 DESCRIPTION = 'mOhm'
            // Describes the mOhm record, which the surrounding region groups separately.
            var def_0x20 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.LoopImpedanceAndPSC },
                new List<int> { 3 },
                (int)Mi3102MeasurementEntity.MOhm,
                "mOhm");
            // Has the same body as ZLOOP: optional parameter 166, parameters 108, 28 and 29, one
            // of limits 13 and 14 from the if/else chain, and results 205 and 34.
            def_0x20.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x20, childRegionMask_0x20, errors) =>
                {
                    string subMeasId = dataIn[2];
                    if ((2048 & childRegionMask_0x20) == childRegionMask_0x20 && Convert.ToInt32(subMeasId) >= 10)
                    {
                        AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(166, subMeasId, toBeTranslated: true, unitDecoding: false));
                    }

                    // addEn = L2 L3
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(108, dataIn[baseObject.PossitionIndexes.IndexOffset + 2], toBeTranslated: true));

                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(28, dataIn[baseObject.PossitionIndexes.IndexOffset + 3].TrimEnd('A')));
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(29, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].TrimEnd('s')));
                    var value = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    if ((4060 & childRegionMask_0x20) == childRegionMask_0x20)
                    {
                        AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(13, value, toBeTranslated: false));
                    }
                    else if ((34 & childRegionMask_0x20) == childRegionMask_0x20)
                    {
                        AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(14, value, toBeTranslated: false));
                    }

                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(205, dataIn[baseObject.PossitionIndexes.IndexOffset + 6], toBeTranslated: false));
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(34, dataIn[baseObject.PossitionIndexes.IndexOffset + 7], toBeTranslated: false));
                };

            DefinedObjects.Add(def_0x20);
            #endregion
            #endregion

            #region LOW_VOLTAGE_AND_PV_MEAS
            #region ID = 0x04 DESCRIPTION = 'ISO'
            // Describes the ISO record, which covers most sub ids of its function.
            var def_0x04 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.RisoPV },
                new List<int> { 0, 1, 2, 3, 4, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 },
                (int)Mi3102MeasurementEntity.Riso,
                "ISO");
            // The sub id in dataIn[2] is stored as translated parameter 11. Fields +2 to +5 become
            // parameter 4, limit 1 and results 9 and 10, all with the default flags.
            def_0x04.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x04, childRegionMask_0x04, errors) =>
                {
                    // test name
                    string testName = dataIn[2];
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(11, testName, toBeTranslated: true, unitDecoding: false));

                    // upolar
                    string uPolar = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(4, uPolar));

                    // uTest
                    string uTest = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(1, uTest));

                    // RISO
                    string rISO = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(9, rISO));

                    // uResist
                    string uResist = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(10, uResist));
                };

            DefinedObjects.Add(def_0x04);
            #endregion

            #region ID = 0x105 DESCRIPTION = 'ISO PV'
            // Describes the ISO PV record, which is selected by the same function as ISO but by
            // the remaining sub ids.
            var def_0x105 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.RisoPV },
                new List<int> { 5, 6, 7, 18 },
                (int)Mi3102MeasurementEntity.RisoPV,
                "ISO PV");
            // Parameter 407 and limit 1 are written for every sub id. The two resistance fields at
            // +4 and +5 are read in all cases but stored only for three sub ids.
            def_0x105.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_0x105, childRegionMask_0x105, errors) =>
                {
                    string subMeasId = dataIn[2];

                    // option
                    string option = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(407, option));

                    // uTest
                    string uTest = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(1, uTest));

                    // RISO +, RISO1
                    string resistValPos = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];

                    // RISO -, RISO2
                    string resistValNeg = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    // The sub id picks the result pair for fields +4 and +5: "6" gives 132 and
                    // 573, "7" gives 133 and 574, and "18" gives 597 and 598. Sub id 5 stores no
                    // resistance. These first ids, 132, 133 and 597, are what the autotest
                    // definition below matches on.
                    if (subMeasId == "6")
                    {
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(132, resistValPos));
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(573, resistValNeg));
                    }
                    else if (subMeasId == "7")
                    {
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(133, resistValPos));
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(574, resistValNeg));
                    }
                    else if (subMeasId == "18")
                    {
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(597, resistValPos));
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(598, resistValNeg));
                    }
                };

            DefinedObjects.Add(def_0x105);
            #endregion

            #region ID = 0x08 DESCRIPTION = 'CURRENT'
            // Describes the CURRENT record, which has two fields.
            var def_0x08 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.LowI },
                new List<int> { 4 },
                (int)Mi3102MeasurementEntity.LowI,
                "CURRENT");
            // Result 47 is read from field +2 before limit 10 from field +3, both with the default
            // flags.
            def_0x08.TranslateFunction = (baseObject, protVer, measurement, dataIn, masSimTest_x08, childRegionMask_x08, errors) =>
                {
                    string istest = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(47, istest));
                    string limit = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(10, limit));
                };

            DefinedObjects.Add(def_0x08);
            #endregion

            #region ID = 0x20 DESCRIPTION = 'POWER'
            // Describes the POWER record. It shares the region label of mOhm but is stored in a
            // differently named variable and a separate entry.
            var def_0x20_8108 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.PowerPV },
                new List<int> { 1 },
                (int)Mi3102MeasurementEntity.Power,
                "POWER");
            // Six consecutive fields, +2 to +7, become results 78, 79, 80, 81, 82 and 85. Only the
            // THD_U field loses a trailing '%'.
            def_0x20_8108.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // P
                    string pValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(78, pValue));

                    // Q
                    string qValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(79, qValue));

                    // S
                    string sValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(80, sValue));

                    // pf
                    string pfValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(81, pfValue));

                    // THD_U
                    string thdUValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(82, thdUValue.TrimEnd('%')));

                    // THD_I
                    string thdIValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(85, thdIValue));
                };

            DefinedObjects.Add(def_0x20_8108);
            #endregion

            #region ID = 0x22 DESCRIPTION = 'POWER_SCOPE'
            // Describes the POWER_SCOPE record: two scalar results followed by a count and two
            // data blocks.
            var def_0x22 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.PowerPV },
                new List<int> { 6 },
                (int)Mi3102MeasurementEntity.PowerScope,
                "POWER_SCOPE");
            // Reads +2 to +4 directly. The rest of the record length depends on the point count.
            def_0x22.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    string vpeak = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(30, vpeak));
                    string vrms = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(47, vrms));
                    string npoints = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    // int.Parse throws on a non-numeric or empty count. The count sets how many
                    // fields ManagePowerScopeGraphs reads in each of its two blocks, which start
                    // at +5.
                    int count = int.Parse(npoints);

                    // index for i & increase measurement.Graphs
                    ManagePowerScopeGraphs(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 5, count);
                };

            DefinedObjects.Add(def_0x22);
            #endregion

            #region ID = 0x24 DESCRIPTION = 'ENERGY'
            // Describes the ENERGY record.
            var def_0x24 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.PowerPV },
                new List<int> { 2 },
                (int)Mi3102MeasurementEntity.Energy,
                "ENERGY");
            // Results 78, 95, 96 and 599 come from fields +2 to +5. Id 78 is shared with POWER,
            // but each record fills its own measurement, so there is no clash.
            def_0x24.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // P
                    string pValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(78, pValue));

                    // Q
                    string qValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(95, qValue));

                    // S
                    string sValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(96, sValue));

                    // Cosphi
                    string pfValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(599, pfValue));
                };

            DefinedObjects.Add(def_0x24);
            #endregion

            #region ID = 0x21 DESCRIPTION = 'HARMONICS'
            // Describes the HARMONICS record: two THD values and two equal-length point series.
            var def_0x21 = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.PowerPV },
                new List<int> { 3 },
                (int)Mi3102MeasurementEntity.Harmonics,
                "HARMONICS");
            // THD_U loses a trailing '%' and THD_I does not. The point count at +4 gives the
            // length of each of the two series that follow it.
            def_0x21.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // THD_U
                    string thdUValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(82, thdUValue.TrimEnd('%')));

                    // THD_I
                    string thdIValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(85, thdIValue));

                    // Graphs
                    string npoints = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    // Graph 0 holds stream 88, whose points are (j, raw field) with j counting
                    // from 1. The values go in as raw strings and do not pass through GetResult.
                    IciMeasurementGraph graph = new IciMeasurementGraph() { GraphId = 0 };
                    graph.Streams.Add(new IciMeasurementGraphStream() { StreamId = 88, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } });
                    int i = 5;
                    int j = 1;
                    // npoints is converted on every pass of the loop condition. With IndexOffset o
                    // and npoints 3, this loop reads o+5 to o+7, and Convert.ToInt32 throws on
                    // non-numeric text.
                    for (; i < (5 + Convert.ToInt32(npoints)); i++)
                    {
                        IciMeasurementGraphStreamPoint point = new IciMeasurementGraphStreamPoint() { Components = { j.ToString(), dataIn[baseObject.PossitionIndexes.IndexOffset + i] } };
                        graph.Streams[0].Points.Add(point);
                        j++;
                    }

                    ((IciSingleTest)(IciTest)measurement).Measurement.Graphs.Add(graph);
                    var graph2 = new IciMeasurementGraph() { GraphId = 15 };
                    graph2.Streams.Add(new IciMeasurementGraphStream() { StreamId = 89, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } });
                    // count takes the position where the first loop stopped, so this loop reads
                    // the next npoints fields, o+8 to o+10 in the same example. They are numbered
                    // again from 1 in graph 15, stream 89.
                    int count = i;
                    j = 1;
                    for (; i < (count + Convert.ToInt32(npoints)); i++)
                    {
                        IciMeasurementGraphStreamPoint point = new IciMeasurementGraphStreamPoint() { Components = { j.ToString(), dataIn[baseObject.PossitionIndexes.IndexOffset + i] } };
                        graph2.Streams[0].Points.Add(point);
                        j++;
                    }

                    ((IciSingleTest)(IciTest)measurement).Measurement.Graphs.Add(graph2);
                };

            DefinedObjects.Add(def_0x21);
            #endregion

            #region ID = 0x72 DESCRIPTION = 'SOCKET'
            // Describes the SOCKET record.
            var def_0x72 = new Mi3102TranslatorDefinedObject(
                new List<int> { (int)Mi3102MeasurementFunction.BasicSettings },
                new List<int> { 0, 1, 2 },
                (int)Mi3102MeasurementEntity.Socket,
                "SOCKET");
            // Reads dataIn[2] and fields +2 to +6. Field +2 is used only for the limit at the end.
            def_0x72.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // P-E
                    string pe = dataIn[2];
                    // The sub id in dataIn[2] is stored as translated parameter 160, with unit
                    // decoding off.
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(160, pe, toBeTranslated: true, unitDecoding: false));

                    // N-PE, R, I
                    int dataInDispl = 3;
                    // Ids 266, 267 and 268 take fields +3, +4 and +5 in that order.
                    for (int id = 266; id < 269; id++)
                    {
                        string currentDataIn = dataIn[baseObject.PossitionIndexes.IndexOffset + dataInDispl];
                        AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(id, currentDataIn));
                        dataInDispl++;
                    }

                    // State
                    string state = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(253, state));

                    // Voltage
                    string voltage = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    // Field +2 is read here for the first time in this entry and becomes limit 123
                    // with the default flags.
                    AddLimitsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetLimit(123, voltage));
                };

            DefinedObjects.Add(def_0x72);
            #endregion
            #endregion

            #region PV MEAS
            #region ID = 0x0C DESCRIPTION = 'PANEL'
            // Describes the PANEL record: measured and corrected values, temperature fields, then
            // the shared PV module and settings blocks.
            var def_0x0C = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Panel },
                new List<int> { 1 },
                (int)Mi3102MeasurementEntity.Panel,
                "PANEL");
            // Fields +2 to +11 become results. Only the fields for results 195 and 196 lose a
            // trailing '%'. Fields +12 to +15 carry the temperature mode and values, and the
            // module block starts at +16.
            def_0x0C.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // voc uncorrected Voc
                    string vocUc = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(57, vocUc));

                    // isc uncorrected Ioc
                    string iscUc = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(58, iscUc));

                    // pmaxUC uncorrected Pmp
                    string pmaxUc = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(59, pmaxUc));

                    // vpmaxUC Vmp_Uc
                    string vpmaxUc = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(535, vpmaxUc));

                    // ipmaxUC Imp_Uc
                    string ipmaxUc = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(536, ipmaxUc));

                    // ffUC filling factor
                    string ffUc = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(537, ffUc));

                    // voc
                    string voc = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(65, voc));

                    // isc
                    string isc = dataIn[baseObject.PossitionIndexes.IndexOffset + 9].TrimEnd('%');
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(195, isc));

                    // pmax
                    string pmax = dataIn[baseObject.PossitionIndexes.IndexOffset + 10];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(66, pmax));

                    // ff
                    string ff = dataIn[baseObject.PossitionIndexes.IndexOffset + 11].TrimEnd('%');
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(196, ff));

                    // tSense = "0", "1"; 0 - Manual 1 - Meas(Auto)
                    string tSense = dataIn[baseObject.PossitionIndexes.IndexOffset + 12];

                    // tmod
                    string tmod = dataIn[baseObject.PossitionIndexes.IndexOffset + 13];
                    // TranslateParameter54 turns "0", "1" or "2" into display text before
                    // GetParameter is called. Any other code throws ArgumentException, which
                    // aborts the whole record.
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(54, TranslateParameter54(tmod), unitDecoding: false));

                    // tmodReport
                    string tmodReport = dataIn[baseObject.PossitionIndexes.IndexOffset + 14];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(67, tmodReport));

                    // tamb or tCell
                    string tSenseValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 15];
                    // tSense from +12 chooses the result id for the value at +15: "1" gives result
                    // 69, anything else gives 68.
                    ManageResult_68_69(((IciSingleTest)(IciTest)measurement).Measurement, tSense, tSenseValue);

                    // PVmodule window
                    AddPvModuleToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 16);

                    // MeasurementSettings window
                    // returns the number of found parameters (6 or 9)
                    int noOfFoundParameters = AddMeasurementSettingsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 28, protVer ?? 0);
                    // The positions chain on. The PV module block takes o+16 to o+27, and the
                    // settings start at o+28 and take 6 fields, or 9 when protVer is 3 or more.
                    // With protVer 3 the t-cell triple sits at o+37 to o+39. A null protVer is
                    // passed as 0 to the settings helper and also fails this lifted >= test, so
                    // both stay on the 6-field layout.
                    if (protVer >= 3)
                    {
                        AddTCellResultsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 28 + noOfFoundParameters);
                    }
                };

            DefinedObjects.Add(def_0x0C);
            #endregion

            #region ID = 0x0D DESCRIPTION = 'U0IK'
            // Describes the U0IK record, which uses the PANEL block layout shifted to earlier
            // positions.
            var def_0x0D = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Panel },
                new List<int> { 2 },
                (int)Mi3102MeasurementEntity.U0Ik,
                "U0IK");
            // Fields +2 to +5 become results 533, 534, 73 and 74. The temperature fields take +6
            // to +9 and the module block starts at +10.
            def_0x0D.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // timeInterval
                    string timeInterval = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(533, timeInterval));

                    // numberOfMeasurements
                    string numberOfMeasurements = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(534, numberOfMeasurements));

                    // vocMin
                    string vocMin = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(73, vocMin));

                    // vocMax
                    string vocMax = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(74, vocMax));

                    // tSense
                    string tSense = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];

                    // tmod
                    string tmod = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(54, TranslateParameter54(tmod), unitDecoding: false));

                    // tmodReport
                    string tmodReport = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(67, tmodReport));

                    // tamb
                    string tsenseValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 9];
                    // The value at +9 becomes result 69 when tSense at +6 is "1", and result 68
                    // otherwise.
                    ManageResult_68_69(((IciSingleTest)(IciTest)measurement).Measurement, tSense, tsenseValue);

                    // PVmodule window
                    AddPvModuleToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 10);

                    // MeasurementSettings window
                    // returns the number of found parameters (6 or 9)
                    int noOfFoundParameters = AddMeasurementSettingsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 22, protVer ?? 0);
                    // Same chaining as PANEL: module at o+10 to o+21, settings from o+22, and with
                    // protVer 3 the t-cell results at o+31 to o+33.
                    if (protVer >= 3)
                    {
                        AddTCellResultsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 22 + noOfFoundParameters);
                    }
                };

            DefinedObjects.Add(def_0x0D);
            #endregion

            #region ID = 0x0E DESCRIPTION = 'INVERTER'
            // Describes the INVERTER record, whose length depends on the mode field.
            var def_0x0E = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Panel },
                new List<int> { 3 },
                (int)Mi3102MeasurementEntity.Inverter,
                "INVERTER");
            // Only the mode field at +2 is read unconditionally. All other reads depend on the
            // mode.
            def_0x0E.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    string mode = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    // Mode "0" reads +3 to +9 into results 50, 53, 51, 54, 52, 55 and 56. Mode "1"
                    // reads only +7 to +9 into 52, 55 and 56. Mode "2" reads the same as "0" plus
                    // +10 to +28.
                    switch (mode)
                    {
                        case "0": // Pmax (man)
                            string vpmaxvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(50, vpmaxvalue));
                            string ipmaxvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(53, ipmaxvalue));
                            string vinmaxvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(51, vinmaxvalue));
                            string iinmaxvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(54, iinmaxvalue));
                            string eiffvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(52, eiffvalue));
                            string pflevel = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(55, pflevel));
                            // Only this last field of the block loses a trailing '%'. The same
                            // trimming is repeated in modes "1" and "2".
                            string prippvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 9].TrimEnd('%');
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(56, prippvalue));
                            break;
                        // Mode "1" skips fields +3 to +6 entirely, so the record still needs at
                        // least IndexOffset+10 elements.
                        case "1":
                            string valuev0 = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(52, valuev0));
                            string valuev1 = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(55, valuev1));
                            string valuev2 = dataIn[baseObject.PossitionIndexes.IndexOffset + 9].TrimEnd('%');
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(56, valuev2));
                            break;
                        case "2":
                            string vpmaxvaluev21 = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(50, vpmaxvaluev21));
                            string ipmaxvaluev22 = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(53, ipmaxvaluev22));
                            string vinmaxvaluev23 = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(51, vinmaxvaluev23));
                            string iinmaxvaluev24 = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(54, iinmaxvaluev24));
                            string eiffvaluev25 = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(52, eiffvaluev25));
                            string pflevelv26 = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(55, pflevelv26));
                            string prippvaluev27 = dataIn[baseObject.PossitionIndexes.IndexOffset + 9].TrimEnd('%');
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(56, prippvaluev27));
                            // Mode "2" continues here with 19 more fields, +10 to +28, so a mode
                            // "2" record needs at least IndexOffset+29 elements.
                            string vzeroaccvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 10];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(256, vzeroaccvalue));
                            string vzerodisvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 11];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(257, vzerodisvalue));
                            string vzerodistimevalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 12];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(258, vzerodistimevalue));
                            string vzeroNOvalue = dataIn[baseObject.PossitionIndexes.IndexOffset + 13];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(255, vzeroNOvalue));
                            string value555 = dataIn[baseObject.PossitionIndexes.IndexOffset + 14];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(555, value555));
                            string value556 = dataIn[baseObject.PossitionIndexes.IndexOffset + 15];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(556, value556));
                            string value557 = dataIn[baseObject.PossitionIndexes.IndexOffset + 16];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(557, value557));
                            string value561 = dataIn[baseObject.PossitionIndexes.IndexOffset + 17];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(561, value561));
                            string value558 = dataIn[baseObject.PossitionIndexes.IndexOffset + 18];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(558, value558));
                            string performanceE0 = dataIn[baseObject.PossitionIndexes.IndexOffset + 19];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(559, performanceE0));
                            string perfStandardEnum = dataIn[baseObject.PossitionIndexes.IndexOffset + 20];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(560, perfStandardEnum));
                            string value562 = dataIn[baseObject.PossitionIndexes.IndexOffset + 21];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(562, value562));
                            string value563 = dataIn[baseObject.PossitionIndexes.IndexOffset + 22];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(563, value563));
                            string value564 = dataIn[baseObject.PossitionIndexes.IndexOffset + 23];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(564, value564));
                            string value565 = dataIn[baseObject.PossitionIndexes.IndexOffset + 24];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(565, value565));
                            string value566 = dataIn[baseObject.PossitionIndexes.IndexOffset + 25];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(566, value566));
                            string value567 = dataIn[baseObject.PossitionIndexes.IndexOffset + 26];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(567, value567));
                            string value568 = dataIn[baseObject.PossitionIndexes.IndexOffset + 27];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(568, value568));
                            string value569 = dataIn[baseObject.PossitionIndexes.IndexOffset + 28];
                            AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(569, value569));
                            break;
                        // An unknown mode is not an error: the record then carries no inverter
                        // results at all.
                        default:
                            break;
                    }
                };

            DefinedObjects.Add(def_0x0E);
            #endregion

            #region ID = 0x0F DESCRIPTION = 'ENV'
            // Describes the ENV record, which carries temperature settings and one reading.
            var def_0x0F = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Panel },
                new List<int> { 4 },
                (int)Mi3102MeasurementEntity.Env,
                "ENV");
            // Reads fields +2 to +5. Field +2 serves both as a parameter and as the selector for
            // the result id.
            def_0x0F.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // tParameter
                    string tParameter = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    // TranslateParameter46 accepts only "1" and "2" for field +2 and throws on
                    // anything else.
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(46, TranslateParameter46(tParameter), unitDecoding: false));

                    // tmod
                    string tmod = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(54, TranslateParameter54(tmod), unitDecoding: false));

                    // tmodReport
                    string tmodReport = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(67, tmodReport));

                    // measureTValue
                    string measureTValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    // The same field +2 selects the result id here, so "1" yields result 69 and
                    // "2" yields result 68.
                    ManageResult_68_69(((IciSingleTest)(IciTest)measurement).Measurement, tParameter, measureTValue);
                };

            DefinedObjects.Add(def_0x0F);
            #endregion

            #region ID = 0xff DESCRIPTION = 'UI'
            // Describes the UI record: scalar results, the temperature fields, the shared PV
            // blocks, then a point count, six data blocks and optional t-cell results.
            var def_0xff = new Mi3102TranslatorDefinedObject(
                new List<int>() { (int)Mi3102MeasurementFunction.Panel },
                new List<int> { 5 },
                (int)Mi3102MeasurementEntity.UI,
                "UI");
            // Fields +2 to +11 become results 533, 73, 534, 74, 549, 75, 550, 76, 551 and 77, in
            // that field order.
            def_0xff.TranslateFunction = (baseObject, protVer, measurement, dataIn, measurementStructure, mask, errors) =>
                {
                    // timeInterval
                    string timeInterval = dataIn[baseObject.PossitionIndexes.IndexOffset + 2];
                    // Field order here differs from U0IK, where the number of measurements comes
                    // before vocMin. Each entry keeps its own layout.
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(533, timeInterval));

                    // vocMin
                    string vocMin = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(73, vocMin));

                    // numberOfMeasurements
                    string numberOfMeasurements = dataIn[baseObject.PossitionIndexes.IndexOffset + 4];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(534, numberOfMeasurements));

                    // vocMax
                    string vocMax = dataIn[baseObject.PossitionIndexes.IndexOffset + 5];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(74, vocMax));

                    // timeIntervalU_min_max
                    string timeIntervalU_min_max = dataIn[baseObject.PossitionIndexes.IndexOffset + 6];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(549, timeIntervalU_min_max));

                    // vdcMin
                    string vdcMin = dataIn[baseObject.PossitionIndexes.IndexOffset + 7];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(75, vdcMin));

                    // uTimeIntervalU_min_max
                    string uTimeIntervalU_min_max = dataIn[baseObject.PossitionIndexes.IndexOffset + 8];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(550, uTimeIntervalU_min_max));

                    // vdcMax
                    string vdcMax = dataIn[baseObject.PossitionIndexes.IndexOffset + 9];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(76, vdcMax));

                    // uMotor
                    string uMotor = dataIn[baseObject.PossitionIndexes.IndexOffset + 10];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(551, uMotor));

                    // umax
                    string umax = dataIn[baseObject.PossitionIndexes.IndexOffset + 11];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(77, umax));

                    // tSense
                    string tSense = dataIn[baseObject.PossitionIndexes.IndexOffset + 12];

                    // tmod
                    string tmod = dataIn[baseObject.PossitionIndexes.IndexOffset + 13];
                    AddParameterToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetParameter(54, TranslateParameter54(tmod), unitDecoding: false));

                    // tmodReport
                    string tmodReport = dataIn[baseObject.PossitionIndexes.IndexOffset + 14];
                    AddResultToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, GetResult(67, tmodReport));

                    // tamb
                    string tsenseValue = dataIn[baseObject.PossitionIndexes.IndexOffset + 15];
                    ManageResult_68_69(((IciSingleTest)(IciTest)measurement).Measurement, tSense, tsenseValue);

                    // PVmodule window
                    AddPvModuleToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 16);

                    // MeasurementSettings window
                    // returns the number of found parameters (6 or 9)
                    int noOfFoundParameters = AddMeasurementSettingsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 28, protVer ?? 0);

                    // graph windows
                    string graphPoints = dataIn[baseObject.PossitionIndexes.IndexOffset + 28 + noOfFoundParameters];
                    // int.Parse throws on a non-numeric count. The count n sits right after the
                    // settings block, and ManageUIGraphs then consumes six blocks of n fields that
                    // start at the next position.
                    int noOfGraphPoints = int.Parse(graphPoints);
                    // ManageUIGraphs must run after AddPvModuleToMeasurement and
                    // AddMeasurementSettingsToMeasurement. Its curve calculation looks up
                    // parameters 32, 49 and 50 on this measurement with First and throws if any of
                    // them is missing.
                    ManageUIGraphs(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 28 + noOfFoundParameters + 1, noOfGraphPoints);

                    // t-cell results
                    if (protVer >= 3)
                    {
                        // With protVer 3 and n = 10, the settings occupy o+28 to o+36, the count
                        // is at o+37, the graph data fills o+38 to o+97 and the t-cell results sit
                        // at o+98 to o+100.
                        AddTCellResultsToMeasurement(((IciSingleTest)(IciTest)measurement).Measurement, dataIn, baseObject.PossitionIndexes.IndexOffset + 28 + noOfFoundParameters + 1 + (6 * noOfGraphPoints));
                    }
                };

            DefinedObjects.Add(def_0xff);
            #endregion
            #endregion
        }

        /// <summary>
        /// Adds one sub-value to a composite parameter, using the source parameter's id and text. A
        /// null parameter, which GetParameter may return, or an empty Value is dropped without
        /// error. A composite can therefore hold fewer than the twelve values the PV module block
        /// supplies.
        /// </summary>
        private static void AddContainedParameter(IciBaseParameterWithGenericValue baseParameter, IciBaseParameterWithGeneralValue parameter)
        {
            if (parameter is null)
            {
                return;
            }

            // An empty Value is dropped just like a null parameter. Readers of the composite must
            // look sub-values up by Id and not by position.
            if (string.IsNullOrEmpty(parameter.Value))
            {
                return;
            }

            baseParameter.Values.Add(new IciBaseParameterWithGenericValue.GenericValue() { Id = parameter.ParameterId, Value = parameter.Value });
        }

        /// <summary>
        /// Extends the Ion.Sdk.Ici.Data.Measurements.IciMeasurement with addictional parameters
        /// checks for parameter duplicates
        /// </summary>
        /// <exception type="System.ArgumentException">: "Parameter already exists!"</exception>
        private static void AddParameterToMeasurement(IciMeasurement measurement, IciBaseParameter param)
        {
            // The check runs only for items that are not null, and null is forwarded unchanged to
            // the Mi3102 method. A matching ParameterId throws ArgumentException, so a translate
            // function that produces the same parameter id twice fails the whole record instead of
            // keeping one.
            if (param is not null && measurement.Parameters.Any(c => c.ParameterId == param.ParameterId))
            {
                throw new ArgumentException("Parameter already exists!");
            }

            Mi3102TranslatorDefinedObjects.AddParameterToMeasurement(measurement, param);
        }

        /// <summary>
        /// Extends the Ion.Sdk.Ici.Data.Measurements.IciMeasurement with addictional result
        /// checks for result duplicates
        /// </summary>
        /// <exception type="System.ArgumentException">: "Result already exists!"</exception>
        private static void AddResultToMeasurement(IciMeasurement measurement, IciMeasurementResult result)
        {
            // Same rule for results, keyed on ResultId: a repeated id throws, and null is
            // forwarded unchecked.
            if (result is not null && measurement.Results.Any(c => c.ResultId == result.ResultId))
            {
                throw new ArgumentException("Result already exists!");
            }

            Mi3102TranslatorDefinedObjects.AddResultToMeasurement(measurement, result);
        }

        /// <summary>
        /// Extends the Ion.Sdk.Ici.Data.Measurements.IciMeasurement with addictional limts
        /// checks for limits duplicates
        /// </summary>
        /// <exception type="System.ArgumentException">: "Limit already exists!"</exception>
        private static void AddLimitsToMeasurement(IciMeasurement measurement, IciMeasurementLimit limit)
        {
            // Same rule for limits, keyed on LimitId.
            if (limit is not null && measurement.Limits.Any(c => c.LimitId == limit.LimitId))
            {
                throw new ArgumentException("Limit already exists!");
            }

            Mi3102TranslatorDefinedObjects.AddLimitsToMeasurement(measurement, limit);
        }

        /// <summary>
        /// Keeps only the leading run of digits and stops at the first non-digit. "123abc" gives
        /// "123", "1.2.3" gives "1" and "v1" gives an empty string. char.IsDigit also accepts
        /// non-ASCII decimal digits.
        /// </summary>
        private static string RemoveNonDigits(string text)
        {
            StringBuilder strOut = new StringBuilder();
            foreach (char ch in text)
            {
                if (!char.IsDigit(ch))
                {
                    break;
                }
                else
                {
                    strOut.Append(ch);
                }
            }

            return strOut.ToString();
        }

        /// <summary>
        /// Maps the settings code for parameter 43 to display text. Values other than "1" and "2"
        /// throw ArgumentException, which propagates out of the record's translate function.
        /// </summary>
        private static string TranslateParameter43(string value)
        {
            switch (value)
            {
                case "1":
                    return "IEC 60891";
                case "2":
                    return "CEI 82-55";
                default:
                    throw new ArgumentException("Unknown parameter 43 value!");
            }
        }

        /// <summary>
        /// Accepts four codes, "1" to "4". Anything else, including "0" or an empty string, throws.
        /// </summary>
        private static string TranslateParameter44(string value)
        {
            switch (value)
            {
                case "1":
                    return "Poly";
                case "2":
                    return "Mono";
                case "3":
                    return "Pyranometer";
                case "4":
                    return "PV Cell";
                default:
                    throw new ArgumentException("Unknown parameter 44 value!");
            }
        }

        /// <summary>
        /// Accepts only "1" and "2". It is used both by the settings block and by the ENV entry's
        /// field +2.
        /// </summary>
        private static string TranslateParameter46(string value)
        {
            switch (value)
            {
                case "1":
                    return "Tamb";
                case "2":
                    return "Tcell";
                default:
                    throw new ArgumentException("Unknown parameter 46 value!");
            }
        }

        /// <summary>
        /// Translate from parameter value to UI shown text
        /// </summary>
        /// <param name="value">the value to be translated</param>
        /// <returns>the translated string</returns>
        /// <exception type="ArgumentException">translate error</exception>
        private static string TranslateParameter54(string value)
        {
            // Used by PANEL, U0IK, UI and ENV for the tmod field. Those translate functions fail
            // on any code other than the three below.
            switch (value)
            {
                case "0":
                    return "Manual";
                case "1":
                    return "Meas";
                case "2":
                    return "Synchronized";
                default:
                    throw new ArgumentException("Unknown parameter 54 value!");
            }
        }

        /// <summary>
        /// Chooses the result id from the sensing flag: exactly "1" gives 69, and any other text,
        /// including "0", "2" or null, gives 68. The value is stored untranslated either way.
        /// </summary>
        private static void ManageResult_68_69(IciMeasurement measurement, string tSense, string value)
        {
            if (tSense == "1")
            {
                AddResultToMeasurement(measurement, GetResult(69, value, toBeTranslated: false));
            }
            else
            {
                AddResultToMeasurement(measurement, GetResult(68, value, toBeTranslated: false));
            }
        }

        /// <summary>
        /// Builds composite parameter 32 from twelve consecutive fields, index to index+11, and
        /// adds it to the measurement. The field order is fixed: 463, 33, 458, 38, 34, 35, 37, 36,
        /// 39, 40, 41, 42. It is shared by the PANEL, U0IK and UI entries and by
        /// TranslatePvModuleString.
        /// </summary>
        private static void AddPvModuleToMeasurement(IciMeasurement measurement, string[] dataIn, int index)
        {
            // PVmodule window
            var resultPvModul = new IciBaseParameterWithGenericValue(32)
            {
                Type = IciBaseParameterWithGenericValue.GenericValueType.Composite,
            };

            var param_463 = dataIn[index];
            // An empty field 463 is replaced with "UNKNOWN", so the text handed to GetParameter
            // for this sub-value is never empty.
            AddContainedParameter(resultPvModul, GetParameter(463, string.IsNullOrEmpty(param_463) ? "UNKNOWN" : param_463, toBeTranslated: false));
            var param_33 = dataIn[index + 1];
            AddContainedParameter(resultPvModul, GetParameter(33, param_33, toBeTranslated: false));
            // Field index+2 loses a trailing '%' before use. The other module fields are passed on
            // as read, apart from the cell area.
            var param_458 = dataIn[index + 2].TrimEnd('%');
            AddContainedParameter(resultPvModul, GetParameter(458, param_458, toBeTranslated: false));
            var vmp = dataIn[index + 3];
            AddContainedParameter(resultPvModul, GetParameter(38, vmp, toBeTranslated: false));
            var voc = dataIn[index + 4];
            AddContainedParameter(resultPvModul, GetParameter(34, voc, toBeTranslated: false));
            var pmax = dataIn[index + 5];
            AddContainedParameter(resultPvModul, GetParameter(35, pmax, toBeTranslated: false));
            var imp = dataIn[index + 6];
            AddContainedParameter(resultPvModul, GetParameter(37, imp, toBeTranslated: false));
            var isc = dataIn[index + 7];
            AddContainedParameter(resultPvModul, GetParameter(36, isc, toBeTranslated: false));
            var cellArea = dataIn[index + 8];
            // The separator in the area text is first switched to the current culture's, so that
            // double.TryParse, which also uses the current culture, reads the number as intended.
            var cellAreaValue = GetCultureInfoFixedString(cellArea);
            // A raw value ending in "m" has that character cut off and the number divided by 1000,
            // then written with an invariant '.' separator: "1500m" becomes "1.5". If parsing
            // fails, the value keeps its trailing "m". Values without "m" keep the
            // culture-adjusted text.
            if (cellArea.EndsWith("m"))
            {
                string val = cellAreaValue.Substring(0, cellAreaValue.Length - 1);
                if (double.TryParse(val, out double nValue))
                {
                    cellAreaValue = (nValue / 1000).ToString(CultureInfo.InvariantCulture);
                }
            }

            AddContainedParameter(resultPvModul, GetParameter(39, cellAreaValue, toBeTranslated: false));
            var cellTCoefIsc = dataIn[index + 9];
            AddContainedParameter(resultPvModul, GetParameter(40, cellTCoefIsc, toBeTranslated: false));
            var cellTCoefPmax = dataIn[index + 10];
            AddContainedParameter(resultPvModul, GetParameter(41, cellTCoefPmax, toBeTranslated: false));
            var cellGModuleRating = dataIn[index + 11];
            AddContainedParameter(resultPvModul, GetParameter(42, cellGModuleRating, toBeTranslated: false));

            // The composite is added last, after all sub-values. A second PV module block on the
            // same measurement would throw as a duplicate parameter 32.
            AddParameterToMeasurement(measurement, resultPvModul);
        }

        /// <summary>
        /// Reads six settings fields from index, plus firmware, hardware and boot version fields
        /// when protVer is 3 or more. It returns how many fields it consumed so that callers can
        /// find what follows.
        /// </summary>
        private static int AddMeasurementSettingsToMeasurement(IciMeasurement measurement, string[] dataIn, int index, int protVer)
        {
            // standard
            string standard = dataIn[index];
            // Parameters 43, 44 and 46 pass through the translate helpers first, so an unknown
            // code in any of the first three fields throws before the rest are read.
            AddParameterToMeasurement(measurement, GetParameter(43, TranslateParameter43(standard), toBeTranslated: false, unitDecoding: false));

            // technology
            string technology = dataIn[index + 1];
            AddParameterToMeasurement(measurement, GetParameter(44, TranslateParameter44(technology), toBeTranslated: false, unitDecoding: false));

            // tSense, as string but the value is:  0 = Tamb | 1 = Tcell
            string tSense = dataIn[index + 2];
            AddParameterToMeasurement(measurement, GetParameter(46, TranslateParameter46(tSense), toBeTranslated: false, unitDecoding: false));

            // number of Voc times
            string numbOfVoc = dataIn[index + 3];
            AddParameterToMeasurement(measurement, GetParameter(45, numbOfVoc));

            // time interval uMin uMax
            string timeInterval2Volt = dataIn[index + 4];
            AddParameterToMeasurement(measurement, GetParameter(49, timeInterval2Volt));

            // number of Umimax measurements
            string noOfMeasRes = dataIn[index + 5];
            AddParameterToMeasurement(measurement, GetParameter(50, noOfMeasRes));

            // Callers pass protVer ?? 0, so a missing protocol version takes the 6-field branch.
            if (protVer >= 3)
            {
                // FW version
                string fwVersion = dataIn[index + 6];
                // Only the leading digits of the firmware field are kept, for example "123a"
                // becomes "123".
                AddParameterToMeasurement(measurement, GetParameter(455, RemoveNonDigits(fwVersion)));

                // Hardware Version
                string hardwareVersion = dataIn[index + 7];
                AddParameterToMeasurement(measurement, GetParameter(456, hardwareVersion));

                // Boot Version
                string bootVersion = dataIn[index + 8];
                AddParameterToMeasurement(measurement, GetParameter(457, bootVersion));

                // The return value counts fields consumed, not parameters stored. Fields whose
                // parameter was skipped as empty still count.
                return 9;
            }

            return 6;
        }

        /// <summary>
        /// Three consecutive fields, index to index+2, become results 594, 595 and 596. Callers
        /// invoke it only when protVer is 3 or more.
        /// </summary>
        private static void AddTCellResultsToMeasurement(IciMeasurement measurement, string[] dataIn, int index)
        {
            // TCellOffset
            string tCellOffset = dataIn[index];
            AddResultToMeasurement(measurement, GetResult(594, tCellOffset));

            // TCellNom
            string tCellNom = dataIn[index + 1];
            AddResultToMeasurement(measurement, GetResult(595, tCellNom));

            // TCellAct
            string tCellAct = dataIn[index + 2];
            AddResultToMeasurement(measurement, GetResult(596, tCellAct));
        }

        /// <summary>
        /// Builds graphs 42 and 43, each with three streams, from six blocks of count fields
        /// starting at index plus three computed series. Block k occupies index+k*count to
        /// index+k*count+count-1. Blocks 0 to 5 are results 60, 61, 57, 58, 62 and 59, and blocks 0
        /// and 2 are used in both graphs. Every input field passes through
        /// ReplaceInvalidMarkWithZero first.
        /// </summary>
        private static void ManageUIGraphs(IciMeasurement measurement, string[] dataIn, int index, int count)
        {
            // CalculateUI reads the PV module and settings already on the measurement. It runs
            // first because the third stream of each graph uses its output.
            var (gTestRes, uTest, uMotor) = CalculateUI(count, measurement);

            IciMeasurementGraph graph = new IciMeasurementGraph() { GraphId = 42 };
            var stream = new IciMeasurementGraphStream() { StreamId = 135, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } };
            // Stream 135 pairs block 0 with block 1 point by point. With count 4, point 2 uses
            // fields index+2 and index+6.
            for (int i = 0; i < count; i++)
            {
                var value1 = ReplaceInvalidMarkWithZero(dataIn[i + index]);
                var value2 = ReplaceInvalidMarkWithZero(dataIn[i + index + count]);
                var val1 = GetResult(60, value1);
                var val2 = GetResult(61, value2);
                var pointData = new IciMeasurementGraphStreamPoint();
                pointData.Components.Add(val1.Value);
                pointData.Components.Add(val2.Value);
                stream.Points.Add(pointData);
            }

            graph.Streams.Add(stream);

            // Stream 136 pairs block 2, which starts at index+2*count, with block 3.
            stream = new IciMeasurementGraphStream() { StreamId = 136, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } };
            for (int i = 0; i < count; i++)
            {
                var value2 = ReplaceInvalidMarkWithZero(dataIn[i + index + (2 * count)]);
                var value3 = ReplaceInvalidMarkWithZero(dataIn[i + index + (3 * count)]);
                var val2 = GetResult(57, value2);
                var val3 = GetResult(58, value3);
                var pointData = new IciMeasurementGraphStreamPoint();
                pointData.Components.Add(val2.Value);
                pointData.Components.Add(val3.Value);
                stream.Points.Add(pointData);
            }

            graph.Streams.Add(stream);

            // Stream 139 uses only the computed series: uTest as result 552 against gTestRes as
            // result 553. No input fields are read.
            stream = new IciMeasurementGraphStream() { StreamId = 139, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } };
            for (int i = 0; i < count; i++)
            {
                var valueU = uTest[i];
                var valueU1 = gTestRes[i];
                var valU = GetResult(552, valueU);
                var valU1 = GetResult(553, valueU1);
                var pointData = new IciMeasurementGraphStreamPoint();
                pointData.Components.Add(valU.Value);
                pointData.Components.Add(valU1.Value);
                stream.Points.Add(pointData);
            }

            graph.Streams.Add(stream);
            // Graph 42 is added with its three streams before graph 43 is started. The graph and
            // stream variables are then reused for new objects.
            measurement.Graphs.Add(graph);
            graph = new IciMeasurementGraph() { GraphId = 43 };
            // Stream 137 pairs block 0 again, this time with block 4.
            stream = new IciMeasurementGraphStream() { StreamId = 137, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } };
            for (int i = 0; i < count; i++)
            {
                var value1 = ReplaceInvalidMarkWithZero(dataIn[i + index]);
                var value4 = ReplaceInvalidMarkWithZero(dataIn[i + index + (4 * count)]);
                var val1 = GetResult(60, value1);
                var val4 = GetResult(62, value4);
                var pointData = new IciMeasurementGraphStreamPoint();
                pointData.Components.Add(val1.Value);
                pointData.Components.Add(val4.Value);
                stream.Points.Add(pointData);
            }

            graph.Streams.Add(stream);

            // Stream 138 pairs block 2 with block 5.
            stream = new IciMeasurementGraphStream() { StreamId = 138, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } };
            for (int i = 0; i < count; i++)
            {
                var value2 = ReplaceInvalidMarkWithZero(dataIn[i + index + (2 * count)]);
                var value5 = ReplaceInvalidMarkWithZero(dataIn[i + index + (5 * count)]);
                var val2 = GetResult(57, value2);
                var val5 = GetResult(59, value5);
                var pointData = new IciMeasurementGraphStreamPoint();
                pointData.Components.Add(val2.Value);
                pointData.Components.Add(val5.Value);
                stream.Points.Add(pointData);
            }

            graph.Streams.Add(stream);

            // Stream 140 pairs uTest with uMotor, as results 552 and 554.
            stream = new IciMeasurementGraphStream() { StreamId = 140, Axes = { new IciMeasurementGraphStreamAxis() { AxisId = 0 }, new IciMeasurementGraphStreamAxis() { AxisId = 1 } } };
            for (int i = 0; i < count; i++)
            {
                var valueU = uTest[i];
                var valueU1 = uMotor[i];
                var valU = GetResult(552, valueU);
                var valU1 = GetResult(554, valueU1);
                var pointData = new IciMeasurementGraphStreamPoint();
                pointData.Components.Add(valU.Value);
                pointData.Components.Add(valU1.Value);
                stream.Points.Add(pointData);
            }

            graph.Streams.Add(stream);
            measurement.Graphs.Add(graph);
        }

        /// <summary>
        /// Builds graphs 38, 39 and 40 from two blocks of count fields. The first block, index to
        /// index+count-1, becomes result 571, and the second, which follows directly, becomes
        /// result 572. The x component is the 1-based point number passed through GetResult as
        /// result 570.
        /// </summary>
        private static void ManagePowerScopeGraphs(IciMeasurement measurement, string[] dataIn, int index, int count)
        {
            IciMeasurementGraph graph = new IciMeasurementGraph()
            {
                GraphId = 38,
                Streams =
                {
                    new IciMeasurementGraphStream()
                    {
                        StreamId = 141,
                        Axes =
                        {
                            new IciMeasurementGraphStreamAxis() { AxisId = 0 },
                            new IciMeasurementGraphStreamAxis() { AxisId = 1 }
                        }
                    }
                }
            };

            IciMeasurementGraph graph2 = new IciMeasurementGraph()
            {
                GraphId = 39,
                Streams =
                {
                    new IciMeasurementGraphStream()
                    {
                        StreamId = 142,
                        Axes =
                        {
                            new IciMeasurementGraphStreamAxis() { AxisId = 0 },
                            new IciMeasurementGraphStreamAxis() { AxisId = 1 }
                        }
                    }
                }
            };

            IciMeasurementGraph graph3 = new IciMeasurementGraph()
            {
                GraphId = 40,
                Streams =
                {
                    new IciMeasurementGraphStream()
                    {
                        StreamId = 143,
                        Axes =
                        {
                            new IciMeasurementGraphStreamAxis() { AxisId = 0 },
                            new IciMeasurementGraphStreamAxis() { AxisId = 1 },
                            new IciMeasurementGraphStreamAxis() { AxisId = 2 },
                        }
                    }
                }
            };

            // With count 3 and index 5, point 1 uses fields 5 and 8 and point 3 uses fields 7 and
            // 10. Graph 40 puts all three components into one point on its three-axis stream.
            for (int i = 0; i < count; i++)
            {
                var i2 = dataIn[i + index];
                var v = dataIn[i + index + count];

                // The point number is built from i+1, so the first point is "1" and not "0".
                var val = GetResult(570, (i + 1).ToString());
                var val2 = GetResult(571, i2);
                var val3 = GetResult(572, v);

                graph.Streams[0].Points.Add(new IciMeasurementGraphStreamPoint() { Components = { val.Value, val2.Value } });
                graph2.Streams[0].Points.Add(new IciMeasurementGraphStreamPoint() { Components = { val.Value, val3.Value } });
                graph3.Streams[0].Points.Add(new IciMeasurementGraphStreamPoint() { Components = { val.Value, val2.Value, val3.Value } });
            }

            // The three graphs are added in id order 38, 39, 40 once all points are filled.
            measurement.Graphs.Add(graph);
            measurement.Graphs.Add(graph2);
            measurement.Graphs.Add(graph3);
        }

        /// <summary>
        /// This method receive the result with ID 131 from RCD: as UI, I or t-RCD
        /// </summary>
        /// <param name="paramFromIndex3">data result 131</param>
        /// <param name="measurementObject">output where to write value for measurement Structure</param>
        /// <returns>RcdTemp struct with properties written into measurementObject</returns>
        private static RcdTemp WriteRCDParams_131_17_238(string paramFromIndex3, IciMeasurement measurementObject)
        {
            return Mi3102TranslatorDefinedObjects.WriteRCDParams_131_17_238(paramFromIndex3, measurementObject);
        }

        /// <summary>
        /// This method receive : Sub Function Id
        /// </summary>
        /// <param name="subFunctId">Sub Function Id</param>
        /// <param name="masterRegion">instrument mask</param>
        /// <param name="childRegionMask">instrument child mask</param>
        /// <param name="singleTest">output where to write value for measurement Structure</param>
        public static void ManageParameter_166_233(int subFunctId, int masterRegion, long childRegionMask, IciSingleTest singleTest)
        {
            // Public pass-through to the Mi3102 implementation with the same arguments. The RCD
            // entries above call it with the sub id parsed from dataIn[2].
            Mi3102TranslatorDefinedObjects.ManageParameter_166_233(subFunctId, masterRegion, childRegionMask, singleTest);
        }

        #region AUTO TEST
        /// <summary>
        /// Filled once by CreateAutoTestTranslatorList when TranslateToAutoTest finds it empty.
        /// </summary>
        private static readonly List<Mi3102AutotestDefinition> AutoSequenceObjects = new ();

        #region AUTOTEST 1 DEFINITION
        /// <summary>
        /// Defines one autotest, number 0, which produces measurement 0x10B. It lists four source
        /// descriptions. TranslateToAutoTest finds each source by its MeasurementId together with
        /// the first Result link, and then copies the listed results, parameters and limits from
        /// it.
        /// </summary>
        private static void CreateAutoTestTranslatorList()
        {
            #region AUTOTEST 1 DEFINITION
            // The three descriptions with MeasurementId 0x100 differ only in their result links.
            // Their first ids, 132, 133 and 597, are the pairs the ISO PV entry writes for sub ids
            // 6, 7 and 18, so each description finds a different source even though the ids match.
            AutoSequenceObjects.Add(new Mi3102AutotestDefinition
            {
                Name = "AUTOTEST",
                MeasurementId = 0x10B, // 267
                AutoTestNumber = 0,

                MeasurementTranlatorInfos =
                {
                    new Mi3102AutotestMeasurementTranlatorInfo
                    {
                        // TranslateToAutoTest matches a source by the EqualId of the first Result
                        // link in this list, so reordering the Result links changes which
                        // measurement is found. Parameter 32 is the composite PV module parameter,
                        // and items the source lacks are skipped.
                        MeasurementId = 0xFE,  // 254
                        MeasurementLinks =
                        {
                            new (TranslatingEntityType.Result, 73), // vocMin
                            new (TranslatingEntityType.Result, 74), // vocMax
                            new (TranslatingEntityType.Result, 533), // time interval
                            new (TranslatingEntityType.Result, 534), // number of measurements
                            new (TranslatingEntityType.Result, 67), // tmod report
                            new (TranslatingEntityType.Result, 68), // tamb
                            new (TranslatingEntityType.MeasParameter, 32), // panel
                            new (TranslatingEntityType.MeasParameter, 33), // model
                            new (TranslatingEntityType.MeasParameter, 38), // v. maxPower
                            new (TranslatingEntityType.MeasParameter, 34), // v. Open
                            new (TranslatingEntityType.MeasParameter, 35),
                            new (TranslatingEntityType.MeasParameter, 37),
                            new (TranslatingEntityType.MeasParameter, 36),
                            new (TranslatingEntityType.MeasParameter, 39), // cell area
                            new (TranslatingEntityType.MeasParameter, 40), // coef Is
                            new (TranslatingEntityType.MeasParameter, 41), // coef Pm
                            new (TranslatingEntityType.MeasParameter, 42), // g module
                            new (TranslatingEntityType.MeasParameter, 43), // standard
                            new (TranslatingEntityType.MeasParameter, 44), // technology
                            new (TranslatingEntityType.MeasParameter, 46), // tSense(tamb, tModule)
                            new (TranslatingEntityType.MeasParameter, 45), // no of Voc measurements
                            new (TranslatingEntityType.MeasParameter, 49), // time interval
                            new (TranslatingEntityType.MeasParameter, 50),
                            new (TranslatingEntityType.MeasParameter, 455), // fw version
                            new (TranslatingEntityType.MeasParameter, 456),
                            new (TranslatingEntityType.MeasParameter, 457),
                            new (TranslatingEntityType.Result, 594), // TCase_Offset
                            new (TranslatingEntityType.Result, 595), // TCase_Nom
                            new (TranslatingEntityType.Result, 596), // TCase_Act
                            new (TranslatingEntityType.MeasParameter, 54),
                        },
                    },
                    new Mi3102AutotestMeasurementTranlatorInfo
                    {
                        MeasurementId = 0x100, // 256
                        MeasurementLinks =
                        {
                            new (TranslatingEntityType.Result, 132),
                            new (TranslatingEntityType.Result, 573),
                            new (TranslatingEntityType.Limit, 1),
                            new (TranslatingEntityType.MeasParameter, 407), // test option
                        },
                    },
                    new Mi3102AutotestMeasurementTranlatorInfo
                    {
                        MeasurementId = 0x100, // 256
                        MeasurementLinks =
                        {
                            new (TranslatingEntityType.Result, 133),
                            new (TranslatingEntityType.Result, 574),
                            new (TranslatingEntityType.Limit, 1),
                            new (TranslatingEntityType.MeasParameter, 407), // test option
                        },
                    },
                    new Mi3102AutotestMeasurementTranlatorInfo
                    {
                        MeasurementId = 0x100, // 256
                        MeasurementLinks =
                        {
                            new (TranslatingEntityType.Result, 597),
                            new (TranslatingEntityType.Result, 598),
                            new (TranslatingEntityType.Limit, 1),
                            new (TranslatingEntityType.MeasParameter, 407), // test option
                        },
                    },
                },
            });
            #endregion
        }
        #endregion
        #endregion

        /// <summary>
        /// Translates a string to an Ion.Sdk.Ici.Data.Tests.IciTest
        /// <exception cref="System.Exception">selTranslatorObject.Count != 1 in public static Measurement TranslateString(string[] dataIn, long instrumentRegionMask)</exception>
        /// </summary>
        public static IciTest TranslateString(string[] dataIn, int? protVer, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
        {
            // The table is built by the first call that finds it empty. Later calls reuse the same
            // static list.
            if (!DefinedObjects.Any())
                CreateTranslatorList();

            // Int32.Parse throws FormatException on a non-numeric id, and an array shorter than
            // three elements throws IndexOutOfRangeException.
            int measId = Int32.Parse(dataIn[1]);
            int subMeasId = Int32.Parse(dataIn[2]);
            // Both lists of an entry must contain the record's ids for the entry to be chosen.
            List<TranslatorDefinedObject> selTranslatorObject = DefinedObjects.Where(x => x.FunctionIds.Contains(measId) && x.SubFunctionIds.Contains(subMeasId)).ToList();
            if (selTranslatorObject.Count != 1)
            {
                // Zero matches, meaning an unknown id pair, and two or more matches both end here
                // with the same message.
                throw new Exception("selTranslatorObject.Count != 1 in public static Measurement TranslateString(string[] dataIn, long instrumentRegionMask)");
            }

            // TranslateFromString on the chosen entry receives the whole array and every argument
            // unchanged, with TestType.Measurement.
            return selTranslatorObject[0].TranslateFromString(dataIn, protVer, masterRegion, childRegionMask, errors, TestType.Measurement);
        }

        /// <summary>
        /// Get a new IciBaseParameterWithGeneralValue instance
        /// </summary>
        /// <param name="entityId">parameter Mi3102 Entity id</param>
        /// <param name="value">given value</param>
        /// <param name="toBeTranslated">do translation</param>
        /// <param name="canBeskipedOnEmpty">skip empty values</param>
        /// <param name="unitDecoding">do unit translation</param>
        /// <returns>a new IciBaseParameterWithGeneralValue built on given values</returns>
        private static IciBaseParameterWithGeneralValue? GetParameter(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
        {
            // Forwards unchanged. The nullable return means callers may get null, which the local
            // Add wrappers pass on without the duplicate check.
            return Mi3102TranslatorDefinedObjects.GetParameter(entityId, value, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
        }

        /// <summary>
        /// Get a new IciMeasurementResult instance
        /// </summary>
        /// <param name="entityId">result Mi3102 Entity id</param>
        /// <param name="value">given value</param>
        /// <param name="toBeTranslated">do translation</param>
        /// <param name="canBeskipedOnEmpty">skip empty values</param>
        /// <param name="unitDecoding">do unit translation</param>
        /// <returns>a new IciMeasurementResult built on given values</returns>
        private static IciMeasurementResult? GetResult(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
        {
            // Forwards unchanged to the Mi3102 result factory with the same defaults.
            return Mi3102TranslatorDefinedObjects.GetResult(entityId, value, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
        }

        /// <summary>
        /// Get a new IciMeasurementLimit instance
        /// </summary>
        /// <param name="entityId">limit Mi3102 Entity id</param>
        /// <param name="value">given value</param>
        /// <param name="toBeTranslated">do translation</param>
        /// <param name="canBeskipedOnEmpty">skip empty values</param>
        /// <param name="unitDecoding">do unit translation</param>
        /// <returns>a new IciMeasurementLimit built on given values</returns>
        private static IciMeasurementLimit? GetLimit(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
        {
            // Forwards unchanged to the Mi3102 limit factory with the same defaults.
            return Mi3102TranslatorDefinedObjects.GetLimit(entityId, value, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
        }

        /// <summary>
        /// Translates a list of Ion.Sdk.Ici.Data.Measurements.IciMeasurements & an autoTestId
        /// to an autoTest based on defined translation rules
        /// </summary>
        public static IciMeasurement? TranslateToAutoTest(List<IciMeasurement> measurements, int autoTestId, RegionChildMask regionChMask)
        {
            // Built on first use, in the same way as DefinedObjects.
            if (!AutoSequenceObjects.Any())
            {
                CreateAutoTestTranslatorList();
            }

            // SingleOrDefault gives null for an unknown number and throws if two definitions share
            // a number. Only number 0 is defined.
            var definedObject = AutoSequenceObjects.SingleOrDefault(x => x.AutoTestNumber == autoTestId);
            if (definedObject is null)
            {
                return null;
            }

            // The new measurement takes the definition's id, 0x10B (267) for autotest 0, and
            // starts empty. Items are copied in from the sources.
            IciMeasurement result = new IciMeasurement() { MeasurementId = Convert.ToInt32(definedObject.MeasurementId) };
            foreach (var measurementTranlatorInfo in definedObject.MeasurementTranlatorInfos)
            {
                // A source is the one input measurement with the described MeasurementId that
                // already has a result whose id equals the EqualId of the description's first
                // Result link. If none matches, the description is skipped. Two or more matches
                // make SingleOrDefault throw InvalidOperationException.
                var localMeasurement = measurements.SingleOrDefault(x =>
                        x.MeasurementId == measurementTranlatorInfo.MeasurementId &&
                        x.Results.Any(y => y.ResultId == measurementTranlatorInfo.MeasurementLinks.FirstOrDefault(z => z.EntityType == TranslatingEntityType.Result).EqualId));
                // A missing source is not an error. The autotest is simply built without that
                // description's items.
                if (localMeasurement is null)
                {
                    continue;
                }

                foreach (var measurementLinkInfo in measurementTranlatorInfo.MeasurementLinks)
                {
                    // check for region dependecy
                    if (measurementLinkInfo.RegionDependency is not null)
                    {
                        // A link with a region dependency is skipped unless the regions are equal
                        // and the caller's child mask contains every bit of the dependency's mask.
                        // A dependency mask 0b0110 against a caller mask 0b0100 gives 0b0100 and
                        // is skipped. Against 0b1110 it gives 0b0110 and is kept.
                        if (measurementLinkInfo.RegionDependency.Region != regionChMask.Region)
                        {
                            // not the same region
                            continue;
                        }
                        else if ((measurementLinkInfo.RegionDependency.ChildMask & regionChMask.ChildMask) != measurementLinkInfo.RegionDependency.ChildMask)
                        {
                            // not the same child
                            continue;
                        }
                    }

                    // Each entity type repeats one scheme. The item is looked up in the source by
                    // EqualId when set, otherwise by FromId, and skipped if absent. Then either a
                    // copy under the same id is added (EqualId set) or a new item under ToId with
                    // the source value, each with a fresh VintageBoolDefines built from the
                    // source's.
                    switch (measurementLinkInfo.EntityType)
                    {
                        case TranslatingEntityType.Result:
                            // SingleOrDefault throws if the source holds two results with the
                            // looked-up id.
                            var localResult = localMeasurement.Results.SingleOrDefault(x => x.ResultId == (measurementLinkInfo.EqualId ?? measurementLinkInfo.FromId));
                            if (localResult is null)
                            {
                                break;
                            }

                            // With EqualId set, the id is kept, so the copy carries the source's
                            // ResultId into the target.
                            if (measurementLinkInfo.EqualId is not null)
                            {
                                // this is an add duplicate
                                var newResult = localResult.Copy();
                                newResult.BoolDefines = new VintageBoolDefines(localResult.BoolDefines);
                                // An id already on the target is not overwritten. The first source
                                // to supply an id wins, in definition order.
                                if (result.Results.All(c => c.ResultId != newResult.ResultId))
                                {
                                    result.Results.Add(newResult);
                                }
                            }
                            else
                            {
                                // This is the renaming path: the value is kept and the id becomes
                                // ToId. With FromId 10 and ToId 20, source result 10 becomes
                                // target result 20.
                                var newResult = new IciMeasurementResult(measurementLinkInfo.ToId, localResult.Value);
                                newResult.BoolDefines = new VintageBoolDefines(localResult.BoolDefines);
                                if (result.Results.All(c => c.ResultId != newResult.ResultId))
                                {
                                    result.Results.Add(newResult);
                                }
                            }

                            break;
                        case TranslatingEntityType.MeasParameter:
                            // Parameters and limits, like results, are looked up by EqualId when set,
                            // otherwise by FromId.
                            var localParameter = localMeasurement.Parameters.SingleOrDefault(x => x.ParameterId == (measurementLinkInfo.EqualId ?? measurementLinkInfo.FromId));
                            if (localParameter is null)
                            {
                                break;
                            }

                            // Parameters follow the same copy-or-rename split as results, with the
                            // same rule that the first one added wins.
                            if (measurementLinkInfo.EqualId is not null)
                            {
                                // this is an add duplicate
                                var newParameter = localParameter.Copy();
                                newParameter.BoolDefines = new VintageBoolDefines(localParameter.BoolDefines);
                                if (result.Parameters.All(c => c.ParameterId != newParameter.ParameterId))
                                {
                                    result.Parameters.Add(newParameter);
                                }
                            }
                            else
                            {
                                var newParameter = new IciBaseParameterWithGeneralValue(measurementLinkInfo.ToId, (localParameter as IciBaseParameterWithGeneralValue)!.Value);
                                newParameter.BoolDefines = new VintageBoolDefines(localParameter.BoolDefines);
                                if (result.Parameters.All(c => c.ParameterId != newParameter.ParameterId))
                                {
                                    result.Parameters.Add(newParameter);
                                }
                            }

                            break;
                        case TranslatingEntityType.Limit:
                            // Limits use the same lookup as results and parameters, keyed on
                            // LimitId.
                            var localLimit = localMeasurement.Limits.SingleOrDefault(x => x.LimitId == (measurementLinkInfo.EqualId ?? measurementLinkInfo.FromId));
                            if (localLimit is null)
                            {
                                break;
                            }

                            if (measurementLinkInfo.EqualId is not null)
                            {
                                // this is an add duplicate
                                var newLimit = localLimit.Copy();
                                newLimit.BoolDefines = new VintageBoolDefines(localLimit.BoolDefines);
                                if (result.Limits.All(c => c.LimitId != newLimit.LimitId))
                                {
                                    result.Limits.Add(newLimit);
                                }
                            }
                            else
                            {
                                var newLimit = new IciMeasurementLimit(measurementLinkInfo.ToId, localLimit!.Value);
                                newLimit.BoolDefines = new VintageBoolDefines(localLimit.BoolDefines);
                                result.Limits.Add(newLimit);
                                if (result.Limits.All(c => c.LimitId != newLimit.LimitId))
                                {
                                    result.Limits.Add(newLimit);
                                }
                            }

                            break;
                    }
                }
            }

            // The result can be empty if no source matched. Null is returned only for an unknown
            // autotest number.
            return result;
        }

        /// <summary>
        /// Returns a new string with a '.' localized decimal separator
        /// </summary>
        /// <param name="strIn">given value</param>
        /// <returns>a string with a '.' decimal separator</returns>
        public static string GetCultureInfoFixedString(string strIn)
        {
            // The output follows the current thread culture. If its decimal separator is ".",
            // every ',' becomes '.', otherwise every '.' becomes ','. "1,5" gives "1.5" under a
            // '.' culture and "1.5" gives "1,5" under a ',' culture. Group separators are swapped
            // in the same way.
            string strOut = string.Empty;
            if (System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
                strOut = strIn.Replace(",", ".");
            else
                strOut = strIn.Replace(".", ",");

            return strOut;
        }

        /// <summary>
        /// Translates a string dataIn an IciPvModule
        /// </summary>
        /// <param name="data">parameter data</param>
        /// <param name="region">region of the new module</param>
        /// <returns>a PV module instance</returns>
        public static IciPvModule TranslatePvModuleString(string[] data, IciRegion region)
        {
            // A temporary measurement is filled by AddPvModuleToMeasurement starting at data[1],
            // so data[1] to data[12] are the module fields. data[0] is not read here.
            var measurement = new IciMeasurement();
            AddPvModuleToMeasurement(measurement, data, 1);
            // The module gets id 32, the given region and an empty string as its third argument.
            var result = new IciPvModule(32, region, string.Empty);
            // The composite is the only parameter on the new measurement, so FirstOrDefault finds
            // it. Its sub-values are then copied into the module one by one, with their ids.
            var tempParam = measurement.Parameters.FirstOrDefault() as IciBaseParameterWithGenericValue;
            if (tempParam is not null)
            {
                foreach (var param in tempParam.Values)
                {
                    result.Values.Add(new IciBaseParameterWithGenericValue.GenericValue() { Id = param.Id, Value = param.Value });
                }
            }

            return result;
        }

        #region PowerPv specific helpers
        internal static string ReplaceInvalidMarkWithZero(string value)
        {
            // Only these two exact marker strings become "0". Any other text, including other
            // repetitions of the marker, is returned unchanged.
            if (value == "#S272#S272#S272#S272" || value == "#S272#S272#S272")
            {
                return "0";
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Parses the numeric part of a value with units, used for interpreting the IU curve
        /// </summary>
        /// <param name="valueWithUnits">value followed by its unit</param>
        /// <returns>the numeric value</returns>
        internal static double ParseValueWithoutUnit(string valueWithUnits)
        {
            // Takes the first item of the value and unit split from ValueAndUnitHandler and parses
            // it with NumberStyles.Any and the invariant culture. A '.' is the decimal point, and
            // a ',' is read as a group separator.
            return Double.Parse(Ion.Sdk.Ici.Communication.Standard.BaseTranslator.ValueAndUnitHandler.GetValueAndUnit(valueWithUnits).Item1, NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Computes three series of count strings from the PV module values and settings on the
        /// measurement. gTestRes holds U, uTest holds Igen and uMotor holds their product, each
        /// formatted with two decimals in the invariant culture. First throws
        /// InvalidOperationException if parameter 32, 49 or 50, or sub-value 34, 35, 36 or 37, is
        /// missing, which happens when the matching field was empty.
        /// </summary>
        private static (string[] gTestRes, string[] uTest, string[] uMotor) CalculateUI(int count, IciMeasurement measurement)
        {
            var paramList = measurement.Parameters.First(parameter => parameter.ParameterId == 32) as IciBaseParameterWithGenericValue;

            // Sub-values 37, 36, 35 and 34 are read into isc, voc, vmax and imax, in that order.
            // These four values alone fix the curve coefficients below.
            double isc = Mi3108TranslatorDefinedObjects.ParseValueWithoutUnit(paramList.Values.First(value => value.Id == 37).Value);
            double voc = Mi3108TranslatorDefinedObjects.ParseValueWithoutUnit(paramList.Values.First(value => value.Id == 36).Value);
            double vmax = Mi3108TranslatorDefinedObjects.ParseValueWithoutUnit(paramList.Values.First(value => value.Id == 35).Value);
            double imax = Mi3108TranslatorDefinedObjects.ParseValueWithoutUnit(paramList.Values.First(value => value.Id == 34).Value);

            // Parameters 49 and 50 must hold plain integers for Int32.Parse. ustep scales the
            // curve, and deltaU sets both the span of U and its divisor.
            int ustep = Int32.Parse((measurement.Parameters.First(parameter => parameter.ParameterId == 49) as IciBaseParameterWithGeneralValue).Value);
            int deltaU = Int32.Parse((measurement.Parameters.First(parameter => parameter.ParameterId == 50) as IciBaseParameterWithGeneralValue).Value);

            // The three coefficients are chosen so that the curve meets two points. At U = 0,
            // koefAlf*ln(isc/qkoefMinus) equals voc. At U/deltaU = vmax,
            // koefAlf*ln((isc-vmax)/qkoefMinus) - koefBeta*vmax equals imax. isc must exceed vmax,
            // or the logarithms yield NaN.
            double qkoefMinus = Math.Exp((((voc * Math.Log(isc - vmax)) - (2 * imax * Math.Log(isc))) + ((voc * vmax) / (isc - vmax))) / (voc - (2 * imax)));
            double koefAlf = voc / Math.Log(isc / qkoefMinus);
            double koefBeta = ((koefAlf * Math.Log((isc - vmax) / qkoefMinus)) - imax) / vmax;

            string[] gTestRes = new string[count];
            string[] uTest = new string[count];
            string[] uMotor = new string[count];

            // count 0 leaves all three arrays empty, and the graph loops then add no points.
            for (int i = 0; i < count; i++)
            {
                // U steps linearly from 0 to deltaU*isc in count-1 equal parts. With deltaU 10,
                // isc 8 and count 5, U is 0, 20, 40, 60, 80 and U/deltaU runs 0, 2, 4, 6, 8. With
                // count 1 the single point computes 0/0 and prints "NaN".
                double U = (1d * deltaU * isc * i) / (count - 1);
                // At the last point U/deltaU equals isc and the logarithm's argument would be 0,
                // so Igen is set to 0 there. At i = 0, Igen equals ustep*voc because of how the
                // coefficients were chosen.
                double Igen = i == (count - 1) ? 0 : (ustep * koefAlf * Math.Log((isc - (U / deltaU)) / qkoefMinus)) - (ustep * U * koefBeta / deltaU);
                // The values are kept as text because ManageUIGraphs passes them to GetResult in
                // the same way as instrument fields.
                gTestRes[i] = U.ToString("F2", CultureInfo.InvariantCulture);
                uTest[i] = Igen.ToString("F2", CultureInfo.InvariantCulture);
                uMotor[i] = (Igen * U).ToString("F2", CultureInfo.InvariantCulture);
            }

            return (gTestRes, uTest, uMotor);
        }
        #endregion
    }
}
