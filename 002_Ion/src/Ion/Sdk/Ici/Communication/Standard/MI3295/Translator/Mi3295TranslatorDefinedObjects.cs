/*
 * Holds the MI3295 table of measurement translators and uses it to turn a split instrument record
 * into an ICI test. TranslateString fills the static list on its first call, picks the one entry
 * whose function and sub-function ids match fields 1 and 2 of the record, and calls its
 * TranslateFromString. Each entry's TranslateFunction reads fields at IndexOffset plus a position
 * and feeds them through GetParameter, GetResult or GetLimit, which decode the text and attach
 * units by entity id. Those return null for fields that may be skipped when empty, and the Add
 * helpers drop nulls, so a blank field leaves no entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;


namespace Ion.Sdk.Ici.Communication.Standard.MI3295.Translator;

/// <summary>
/// Holds no per-instance state; the translator table and every helper are static.
/// </summary>
internal class Mi3295TranslatorDefinedObjects
{
    #region Class variables

    /// <summary>
    /// Shared by all calls; filled by CreateTranslatorList when empty and then only searched by
    /// TranslateString.
    /// </summary>
    private static readonly List<TranslatorDefinedObject> DefinedObjects = new();

    #endregion Class variable
    #region Class Methodes

    /// <summary>
    /// Registers six translators, each with an IndexOffset of 2, so position n reads dataIn[n + 2].
    /// The two function 7 entries differ only in sub-function (4 and 3), which keeps
    /// TranslateString's one-match rule satisfied.
    /// </summary>
    private static void CreateTranslatorList()
    {

        // Step voltage and U_CONTACT_TOUCH below share one field layout; only the function id (12
        // or 13) and display id (192 or 193) differ.
        var samp = new Mi3295TranslatorDefinedObject(new List<int> { 12 },
                                                         new List<int>() { 0 },
                                                         192, "Step_voltage_HVET");
        {

            // Reads parameters 281, 280 and 282 from dataIn[5], [6] and [8], limit 127 from
            // dataIn[9], and results 418 and 419 from dataIn[10] and [11]; dataIn[7] is not read.
            samp.TranslateFunction = (baseObject, protVer, measurement, dataIn, masterRegion, childRegionMask, errors) =>
            {
                // Parameters
                AddParameterToMeasurement((measurement as IciSingleTest).Measurement, GetParameter(281, dataIn[baseObject.PossitionIndexes.IndexOffset + 3]));
                AddParameterToMeasurement((measurement as IciSingleTest).Measurement, GetParameter(280, dataIn[baseObject.PossitionIndexes.IndexOffset + 4]));
                AddParameterToMeasurement((measurement as IciSingleTest).Measurement, GetParameter(282, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
                // Limits
                AddLimitsToMeasurement((measurement as IciSingleTest).Measurement, GetLimit(127, dataIn[baseObject.PossitionIndexes.IndexOffset + 7]));
                // Results 
                AddResultToMeasurement((measurement as IciSingleTest).Measurement, GetResult(418, dataIn[baseObject.PossitionIndexes.IndexOffset + 8]));
                AddResultToMeasurement((measurement as IciSingleTest).Measurement, GetResult(419, dataIn[baseObject.PossitionIndexes.IndexOffset + 9]));
            };
        }
        DefinedObjects.Add(samp);

        samp = new Mi3295TranslatorDefinedObject(new List<int> { 13 },
                                                         new List<int>() { 0 },
                                                         193, "U_CONTACT_TOUCH");
        {
            // Same layout and entity ids as the step voltage entry above.
            samp.TranslateFunction = (baseObject, protVer, measurement, dataIn, masterRegion, childRegionMask, errors) =>
            {
                // Parameters
                AddParameterToMeasurement((measurement as IciSingleTest).Measurement, GetParameter(281, dataIn[baseObject.PossitionIndexes.IndexOffset + 3]));
                AddParameterToMeasurement((measurement as IciSingleTest).Measurement, GetParameter(280, dataIn[baseObject.PossitionIndexes.IndexOffset + 4]));
                AddParameterToMeasurement((measurement as IciSingleTest).Measurement, GetParameter(282, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
                // Limits
                AddLimitsToMeasurement((measurement as IciSingleTest).Measurement, GetLimit(127, dataIn[baseObject.PossitionIndexes.IndexOffset + 7]));
                // Results 
                AddResultToMeasurement((measurement as IciSingleTest).Measurement, GetResult(418, dataIn[baseObject.PossitionIndexes.IndexOffset + 8]));
                AddResultToMeasurement((measurement as IciSingleTest).Measurement, GetResult(419, dataIn[baseObject.PossitionIndexes.IndexOffset + 9]));
            };
        }
        DefinedObjects.Add(samp);

        // POTENTIAL records are variable length: a distance list and then a potential list, each
        // preceded by its count.
        samp = new Mi3295TranslatorDefinedObject(new List<int> { 137 },
                                                         new List<int>() { 0 },
                                                         137, "POTENTIAL");
        samp.TranslateFunction = (baseObject, protVer, measurement, dataIn, masterRegion, childRegionMask, errors) =>
        {
            // Parameters
            AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(281, dataIn[baseObject.PossitionIndexes.IndexOffset + 3]));
            AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(280, dataIn[baseObject.PossitionIndexes.IndexOffset + 4]));
            // The distance count sits at dataIn[10]; the unit is taken from the first distance at
            // dataIn[11], uppercased so that "m" and "M" match alike.
            int number = Convert.ToInt32(dataIn[baseObject.PossitionIndexes.IndexOffset + 8]);
            var unit = dataIn[baseObject.PossitionIndexes.IndexOffset + 9].ToUpper();
            var distanceFromFirstEleMeter = new List<string>();

            int index = 0;

            // Distances start at absolute index 11 and carry their unit; the loop strips the last
            // character and appends " m". Example: count 3 with dataIn[11..13] = "1m", "2m", "3m"
            // gives "1 m", "2 m", "3 m", and index ends at 14.
            if (unit.EndsWith("M"))
            {
                index = 11;
                for (; index < 11 + number; ++index)
                {
                    var content = dataIn[index].Substring(0, dataIn[index].Length - 1) + " m";
                    distanceFromFirstEleMeter.Add(content);
                }
            }
            else if (unit.EndsWith("FT"))
            {
                // Same walk for feet, stripping two characters, so "5ft" becomes "5 ft".
                index = 11;
                for (; index < 11 + number; ++index)
                {
                    var content = dataIn[index].Substring(0, dataIn[index].Length - 2) + " ft";
                    distanceFromFirstEleMeter.Add(content);
                }

            }
            // index now points just past the distances, at the potential count (dataIn[14] in the
            // example above); the potentials follow from the next field, each given a V unit when
            // it has none.
            number = Convert.ToInt32(dataIn[index]);
            var measuredPotentialList = new List<string>();
            for (int i = index + 1; i <= index + number; ++i)
            {
                measuredPotentialList.Add(ValueAndUnitHandler.AddUnitIfMissing(dataIn[i], "V"));
            }
            // Metre records use parameter 261, graph 17, stream 102 and distance result 396; feet
            // records use 262, 19, 109 and 397. Both store the first potential as result 298.
            if (unit.EndsWith("M"))
            {
                AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(261, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
                //GRaph
                var sId = 102;
                var gId = 17;
                var smeg = new IciMeasurementGraph { GraphId = gId };

                // The stream gets axes 0 and 1, and points are added to Streams[0], the only
                // stream created here.
                smeg.Streams.Add(new IciMeasurementGraphStream
                {
                    StreamId = sId,
                    Axes = { new IciMeasurementGraphStreamAxis { AxisId = 0 },new IciMeasurementGraphStreamAxis { AxisId = 1 } }
                });

                // Each non-empty list becomes one point: component "1" or "2", then the values
                // joined by "|", e.g. "1 m|2 m|3 m"; the first value of each list is also stored
                // as a result.
                if (distanceFromFirstEleMeter.Any())
                {
                    var p = new IciMeasurementGraphStreamPoint { Components = { "1", string.Join("|", distanceFromFirstEleMeter) } };
                    smeg.Streams[0].Points.Add(p);
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(396, distanceFromFirstEleMeter.First()));
                }
                if (measuredPotentialList.Any())
                {
                    var p = new IciMeasurementGraphStreamPoint { Components = { "2", string.Join("|", measuredPotentialList) } };
                    smeg.Streams[0].Points.Add(p);
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(298, measuredPotentialList.First()));
                }
                ((IciSingleTest)measurement).Measurement.Graphs.Add(smeg);
            }
            if (unit.EndsWith("FT"))
            {
                AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(262, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
                //Graph
                var sId = 109;
                var gId = 19;
                var smeg = new IciMeasurementGraph() { GraphId = gId };

                smeg.Streams.Add(new IciMeasurementGraphStream
                {
                    StreamId = sId,
                    Axes = { new IciMeasurementGraphStreamAxis { AxisId = 0 }, new IciMeasurementGraphStreamAxis { AxisId = 1 } }
                });

                if (distanceFromFirstEleMeter.Any())
                {
                    var p = new IciMeasurementGraphStreamPoint { Components = { "1", string.Join("|", distanceFromFirstEleMeter) } };
                    smeg.Streams[0].Points.Add(p);
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(397, distanceFromFirstEleMeter.First()));
                }
                if (measuredPotentialList.Any())
                {
                    var p = new IciMeasurementGraphStreamPoint { Components = { "2", string.Join("|", measuredPotentialList) } };
                    smeg.Streams[0].Points.Add(p);
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(298, measuredPotentialList.First()));
                }
                ((IciSingleTest)measurement).Measurement.Graphs.Add(smeg);
            }
            // Parameter 226 comes from dataIn[9] with every "st" removed, e.g. "4st" becomes "4".
            AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(226, dataIn[baseObject.PossitionIndexes.IndexOffset + 7].Replace("st", string.Empty)));
        };
        DefinedObjects.Add(samp);

        // CURRENT: the function type in dataIn[5] decides which fields hold the result and the
        // limit.
        samp = new Mi3295TranslatorDefinedObject(new List<int> { 8 },
                                                         new List<int>() { 0 },
                                                         198, "CURRENT");
        samp.TranslateFunction = (baseObject, protVer, measurement, dataIn, masterRegion, childRegionMask, errors) =>
        {
            var functionType = dataIn[baseObject.PossitionIndexes.IndexOffset + 3].Trim();
            var subFuncType = dataIn[baseObject.PossitionIndexes.IndexOffset + 4].Trim();
            functionType = functionType.ToUpper();
            // Only the two listed types add parameter 292, a result and a limit; any other value
            // adds just parameter 291. Both parameters are built with unit decoding off, so no
            // unit table is consulted and IsValueWithUnit is false.
            switch (functionType.ToUpper().Trim())
            {
                case "A1018":
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(292, functionType, false, true, false));
                    // A1018 reads result 280 from dataIn[8] and limit 77 from dataIn[7]; A1587
                    // below is one field later, with result 282 from dataIn[9] and limit 82 from
                    // dataIn[8].
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(280, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(77, dataIn[baseObject.PossitionIndexes.IndexOffset + 5]));
                    break;
                case "A1587":
                    AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(292, functionType, false, true, false));
                    AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(282, dataIn[baseObject.PossitionIndexes.IndexOffset + 7]));
                    AddLimitsToMeasurement(((IciSingleTest)measurement).Measurement, GetLimit(82, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
                    break;
            }
            AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(291, subFuncType, false, true, false));
        };
        DefinedObjects.Add(samp);

        // Function 7 with sub-function 4 stores results 275, 277 and 276 from dataIn[6], [7] and
        // [8], each given the Ohm unit from the results table when missing.
        samp = new Mi3295TranslatorDefinedObject(new List<int> { 7 },
                                                         new List<int>()
                                                         { 4 },
                                                         124, "4_pole_HVET");
        //4 poles
        samp.TranslateFunction = (baseObject, protVer, measurement, dataIn, masterRegion, childRegionMask, errors) =>
        {
            AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(275, dataIn[baseObject.PossitionIndexes.IndexOffset + 4]));
            AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(277, dataIn[baseObject.PossitionIndexes.IndexOffset + 5]));
            AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(276, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
        };
        DefinedObjects.Add(samp);

        samp = new Mi3295TranslatorDefinedObject(new List<int> { 7 },
                                                         new List<int>()
                                                         { 3 },
                                                         130, "Wenner_method_ro_HVET");
        // dataIn[5] holds a spacing whose case-sensitive suffix picks the metre ids (parameter
        // 172, result 290) or the feet ids (parameter 244, result 376); the value in dataIn[6] has
        // "#S258" replaced by "Ohm" first. A spacing ending in neither adds only results 277 and
        // 276.
        samp.TranslateFunction = (baseObject, protVer, measurement, dataIn, masterRegion, childRegionMask, errors) =>
        {
            var resPos = dataIn[baseObject.PossitionIndexes.IndexOffset + 3];
            if (resPos.EndsWith("m"))
            {
                AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(172, resPos));
                AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(290, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].Replace("#S258", "Ohm")));
            }
            else if (resPos.EndsWith("ft"))
            {
                AddParameterToMeasurement(((IciSingleTest)measurement).Measurement, GetParameter(244, resPos));
                AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(376, dataIn[baseObject.PossitionIndexes.IndexOffset + 4].Replace("#S258", "Ohm")));
            }
            AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(277, dataIn[baseObject.PossitionIndexes.IndexOffset + 5]));
            AddResultToMeasurement(((IciSingleTest)measurement).Measurement, GetResult(276, dataIn[baseObject.PossitionIndexes.IndexOffset + 6]));
        };
        DefinedObjects.Add(samp);

        return;
    }

    /// <summary>
    /// Fields 1 and 2 must parse as integers, or Int32.Parse throws. Example: a record with "7" and
    /// "3" there matches only the Wenner entry. Zero or several matches throw. The call passes
    /// ToggleState.Disabled, so TranslateFromString builds an IciSingleTest, which is the type the
    /// lambdas cast to.
    /// </summary>
    public static IciTest TranslateString(string[] dataIn, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
    {
        // Filled on first use; later calls reuse the same list.
        if (!DefinedObjects.Any())
            CreateTranslatorList();

        int measId = Int32.Parse(dataIn[1]);
        int subMeasId = Int32.Parse(dataIn[2]);

        var selTranslatorObject = DefinedObjects.Where(x => x.FunctionIds.Contains(measId) &&
                                                            x.SubFunctionIds.Contains(subMeasId)).ToList();

        if (selTranslatorObject.Count != 1)
            throw new Exception("selTranslatorObject.Count != 1 in public static Measurement TranslateString(string[] dataIn, long instrumentRegionMask)");

        return selTranslatorObject[0].TranslateFromString(dataIn, null, masterRegion, childRegionMask, errors, ToggleState.Disabled);
    }

    #region other class methodes

    /// <summary>
    /// The three Add helpers ignore null, which the Get helpers return for skipped empty fields, so
    /// a blank field adds nothing to the measurement.
    /// </summary>
    private static void AddParameterToMeasurement(IciMeasurement measurement, IciBaseParameterWithGeneralValue param)
    {
        if (param == null) return;
        measurement.Parameters.Add(param);
    }

    private static void AddResultToMeasurement(IciMeasurement measurement, IciMeasurementResult result)
    {
        if (result == null) return;
        measurement.Results.Add(result);
    }

    private static void AddLimitsToMeasurement(IciMeasurement measurement, IciMeasurementLimit limit)
    {
        if (limit == null) return;
        measurement.Limits.Add(limit);
    }

    /// <summary>
    /// GetParameter, GetResult and GetLimit share one shape: pass the text through
    /// GetModifiedString for their family, return null if it was skipped, else wrap it with its
    /// entity id and record whether unit decoding was applied.
    /// </summary>
    private static IciBaseParameterWithGeneralValue GetParameter(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
    {
        string resValue = GetModifiedString(entityId, value, TranslatingEntityType.MeasParameter, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
        // The cast to object makes this a plain reference check against null.
        if ((object)resValue == null) return null;
        var res = new IciBaseParameterWithGeneralValue(entityId, resValue);
        res.BoolDefines.IsValueWithUnit = unitDecoding;
        return res;
    }

    private static IciMeasurementResult GetResult(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
    {
        string resValue = GetModifiedString(entityId, value, TranslatingEntityType.Result, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
        if ((object)resValue == null) return null;
        var res = new IciMeasurementResult(entityId, resValue);
        res.BoolDefines.IsValueWithUnit = unitDecoding;
        return res;
    }

    private static IciMeasurementLimit GetLimit(int entityId, string value, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
    {
        string resValue = GetModifiedString(entityId, value, TranslatingEntityType.Limit, toBeTranslated, canBeskipedOnEmpty, unitDecoding);
        if ((object)resValue == null) return null;
        var res = new IciMeasurementLimit(entityId, resValue);
        res.BoolDefines.IsValueWithUnit = unitDecoding;
        return res;
    }
    /// <summary>
    /// Runs in a fixed order: the empty-skip test on the raw value, then decoding, then unit
    /// handling for the given family.
    /// </summary>
    private static string GetModifiedString(int entityId, string value, TranslatingEntityType translatorFamilly, bool toBeTranslated = false, bool canBeskipedOnEmpty = true, bool unitDecoding = true)
    {
        string resValue = value;

        // When skipping is allowed and TranslatingRulesCheck judges the raw value skippable, null
        // is returned and the caller adds nothing.
        if (canBeskipedOnEmpty)
        {
            //res value == null if not valid
            //res value == "" if valid
            if (TranslatingRulesCheck.CanBeSkipedOnEmpty(resValue) == true)
                return null;
        }

        resValue = GetDecodedValue(resValue);

        //add unit if mussing and if neede
        if (unitDecoding == true)
        {
            // Each family has its own unit table, so one id can map differently: 282 is Ohm as a
            // parameter but A as a result. For example, GetResult(418, ...) looks up V. Ids
            // missing from the table only pass through GetDataValueWithUnit.
            switch (translatorFamilly)
            {
                case TranslatingEntityType.MeasParameter:
                    if (PropertiesTranslatorDictionaries.UnitsForParametersIds.ContainsKey(entityId))
                    {
                        resValue = ValueAndUnitHandler.AddUnitIfMissing(ValueAndUnitHandler.GetDataValueWithUnit(resValue), PropertiesTranslatorDictionaries.UnitsForParametersIds[entityId]);
                    }
                    resValue = ValueAndUnitHandler.GetDataValueWithUnit(resValue);
                    break;
                case TranslatingEntityType.Limit:
                    if (PropertiesTranslatorDictionaries.UnitsForLimitsIds.ContainsKey(entityId))
                    {
                        resValue = ValueAndUnitHandler.AddUnitIfMissing(ValueAndUnitHandler.GetDataValueWithUnit(resValue), PropertiesTranslatorDictionaries.UnitsForLimitsIds[entityId]);
                    }
                    resValue = ValueAndUnitHandler.GetDataValueWithUnit(resValue);
                    break;
                case TranslatingEntityType.Result:
                    if (PropertiesTranslatorDictionaries.UnitsForResultsIds.ContainsKey(entityId))
                    {
                        resValue = ValueAndUnitHandler.AddUnitIfMissing(ValueAndUnitHandler.GetDataValueWithUnit(resValue), PropertiesTranslatorDictionaries.UnitsForResultsIds[entityId]);
                    }
                    resValue = ValueAndUnitHandler.GetDataValueWithUnit(resValue);
                    break;
            }
        }

        return resValue;
    }

    /// <summary>
    /// Applied to every value that is not skipped, before any unit is added.
    /// </summary>
    private static string GetDecodedValue(string value)
    {
        var resValue = TranslatingRulesCheck.ReplaceEncodedValues(value);
        return resValue;
    }

    #endregion private static region

    #endregion Class Methodes
}
