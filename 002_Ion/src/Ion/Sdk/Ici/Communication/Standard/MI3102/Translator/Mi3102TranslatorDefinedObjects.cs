/*
 * Converts the instrument's string-encoded test records into Ici measurement objects.
 * TranslateString builds DefinedObjects the first time it is needed, picks the one object whose
 * function and sub-function ids match fields 1 and 2 of the record, and hands the whole record to
 * it. CreateAutoTestTranslatorList fills AutoSequenceObjects with group descriptions that list,
 * per segment number, which results, limits and measurement parameters belong to each
 * auto-sequence. The remaining helpers serve those translations: they add parameters, results and
 * limits while dropping nulls, turn an RCD field into parameters, format a value with optional
 * substitution and a unit from DataDisplayInfos, and choose parameter 166 or 233 from the region
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
    internal partial class Mi3102TranslatorDefinedObjects
    {
        #region Private members

        /// <summary>
        ///     Add parameter, result, limit if it exists
        /// </summary>
        /// <param name="measurement">measurement's object</param>
        internal static void AddParameterToMeasurement(IciMeasurement measurement, IciBaseParameter param)
        {
            // A null parameter is ignored rather than added, so callers can pass an optional value
            // straight through without checking it first; the measurement itself is not checked
            // and must be non-null with an existing Parameters collection.
            if (param == null) return;
            measurement.Parameters.Add(param);
        }

        /// <summary>
        ///     Add parameter, result, limit if it exists
        /// </summary>
        /// <param name="measurement">measurement's object</param>
        internal static void AddResultToMeasurement(IciMeasurement measurement, IciMeasurementResult result)
        {
            // Same rule as for parameters: a null result is dropped and never reaches the Results
            // collection.
            if (result == null) return;
            measurement.Results.Add(result);
        }

        /// <summary>
        ///     Add parameter, result, limit if it exists
        /// </summary>
        /// <param name="measurement">measurement's object</param>
        internal static void AddLimitsToMeasurement(IciMeasurement measurement, IciMeasurementLimit limit)
        {
            // Same rule again for limits: a null limit leaves Limits unchanged.
            if (limit == null) return;
            measurement.Limits.Add(limit);
        }

        /// <summary>
        /// Decodes an RCD field and turns it into parameters. The text before '#' becomes parameter
        /// 20 unless the field decoded to one of the markers "Undefined" or "Unknown". The unit
        /// part then decides what goes into parameter 131 and, depending on its value, parameter
        /// 238 or 17. The decoded texts are returned so the caller can also use the accessory text
        /// that DecodeRcd translated.
        /// </summary>
        internal static TranslationTexts WriteRCDParams_131_17_238(string paramFromIndex3, IciMeasurement measurementObject)
        {
            var dataDecoded = DecodeRcd(paramFromIndex3);
            // Both marker values are excluded here, so a field such as "0" or "-" never produces
            // parameter 20.
            if (dataDecoded.OriginalText != "Undefined" && dataDecoded.OriginalText != "Unknown")
                measurementObject.Parameters.Add(GetParameter(20, dataDecoded.OriginalText, false, true, false));
            // For either marker the fixed pair "0.5" for 131 and "0.25" for 238 is added.
            // DecodeRcd returns before it sets UnitText for a marker, so the unit block below has
            // nothing to read in that case.
            if (dataDecoded.OriginalText == "Undefined")
            {
                measurementObject.Parameters.Add(GetParameter(131, "0.5", false, true, false));
                measurementObject.Parameters.Add(GetParameter(238, "0.25", false, true, false));
            }
            if (dataDecoded.OriginalText == "Unknown")
            {
                measurementObject.Parameters.Add(GetParameter(131, "0.5", false, true, false));
                measurementObject.Parameters.Add(GetParameter(238, "0.25", false, true, false));
            }
            // UnitText is only filled when more than four characters follow the '#'. When it is
            // empty or whitespace, no unit-based parameter is added. Example: " 30 #XXXX0.1"
            // decodes to OriginalText "30" and UnitText "0.1", which gives parameter 20 = "30" and
            // parameter 131 = "0.1".
            if (!string.IsNullOrEmpty(dataDecoded.UnitText) &&
                !string.IsNullOrWhiteSpace(dataDecoded.UnitText))
                if (dataDecoded.UnitText == "0.0" || dataDecoded.UnitText == "0.1" ||
                    dataDecoded.UnitText == "0.5")
                {
                    // The values 0.0, 0.1 and 0.5 are copied into parameter 131 unchanged.
                    measurementObject.Parameters.Add(GetParameter(131, dataDecoded.UnitText, false, true, false));
                }
                else
                {
                    if (dataDecoded.UnitText == "0.25")
                    {
                        // A unit of "0.25" is split into the same pair the markers produce: 131
                        // gets "0.5" and 238 gets "0.25".
                        measurementObject.Parameters.Add(GetParameter(131, "0.5", false, true, false));
                        measurementObject.Parameters.Add(GetParameter(238, "0.25", false, true, false));
                    }
                    else if (dataDecoded.UnitText == "0.25")
                    {
                        measurementObject.Parameters.Add(GetParameter(131, "0.5", false, true, false));
                        measurementObject.Parameters.Add(GetParameter(238, "0.25", false, true, false));
                    }
                    else
                    {
                        // Any other unit text, for example "2.0", sets 131 to "1.0" and keeps the
                        // raw text in parameter 17.
                        measurementObject.Parameters.Add(GetParameter(131, "1.0", false, true, false));
                        measurementObject.Parameters.Add(GetParameter(17, dataDecoded.UnitText, false, true, false));
                    }
                }

            return dataDecoded;
        }

        /// <summary>
        /// Parses a field shaped as "&lt;value&gt;#&lt;four-character code&gt;&lt;optional
        /// unit&gt;". The text "0" maps to the marker "Undefined" and "-" maps to "Unknown", as do
        /// those two words themselves. Any other input must be non-null, contain a '#', and have at
        /// least four characters after it. Otherwise reading splitData[1] or calling Substring(0,
        /// 4) throws an index or argument exception.
        /// </summary>
        private static TranslationTexts DecodeRcd(string dataIn)
        {
            var result = new TranslationTexts();
            //first we remove unexpected whitespaces if any, only leading and trailing
            var modifiedDataIn = dataIn.TrimEnd().TrimStart();
            if (modifiedDataIn == "Undefined" || modifiedDataIn == "0")
            {
                result.OriginalText = "Undefined";
                return result;
            }

            if (modifiedDataIn == "Unknown" || modifiedDataIn == "-")
            {
                result.OriginalText = "Unknown";
                return result;
            }

            // Only the first two '#'-separated pieces are read, so anything after a second '#' is
            // ignored.
            var splitData = modifiedDataIn.Split('#');
            var inductanceFieldValue = splitData[0];
            // TrimEnd removes spaces between the value and the '#'. Leading spaces were already
            // removed from the whole field.
            result.OriginalText = inductanceFieldValue.TrimEnd();
            // The first four characters after '#' form the accessory code. The key "Rcd.Abos."
            // plus that code is passed to ReplaceEncodedValues to produce TranslatedText.
            var accessory = splitData[1].Substring(0, 4);
            result.TranslatedText =
                TranslatingRulesCheck.ReplaceEncodedValues("Rcd.Abos." + accessory);
            // Exactly four characters after '#' means there is no unit suffix, so UnitText is left
            // unset and WriteRCDParams_131_17_238 adds no unit parameters.
            var isNumber = splitData[1].Length == 4;
            if (isNumber) return result;
            //It's an alphanumeric value
            result.UnitText = splitData[1].Substring(4, splitData[1].Length - 4);

            return result;
        }

        /// <summary>
        ///     Auto test translator
        ///     BS7671 Sequence Step
        /// </summary>
        private static void CreateAutoTestTranslatorList()
        {
            #region 1) Configure auto-sequence objects

            //1.1) AutoBS7671Sequence_Circulating_Current
            AutoSequenceObjects.Add(new TranslatedTestGroup
            {
                GroupName = "AutoBS7671Sequence_Circulating_Current",
                GroupCode = 110,
                GroupNumber = 1,
                Segments =
                {
                    //Type=2 (Generic sub-test) ;ID=1(BS7671 sub-test)
                    new TranslatedSegment
                    {
                        // The four groups are appended in GroupNumber order 1 to 4 with GroupCodes
                        // 110 to 113, and each one starts with segment 2 carrying only result 1.
                        // The segment 17 block is identical in every group, including the
                        // parameter 166 entry whose region mask uses Region 4000 and ChildMask
                        // 2048. ManageParameter_166_233 tests those same two numbers. This first
                        // group adds segments 18 and 11 after segment 17.
                        SegmentNumber = 2,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 1)
                        }
                    },
                    //Type=17(ZLOOP sub_test);ID=17(ZLoop sub_test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 17,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 205, 269),
                            new TranslatedEntity(TranslatingEntityType.Result, 34, 270),
                            new TranslatedEntity(TranslatingEntityType.Limit, 13),
                            new TranslatedEntity(TranslatingEntityType.Limit, 14),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 108),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 28),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 29),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 166)
                            {
                                RegionMask = new RegionChildMask
                                    {Region = 4000, ChildMask = 2048}
                            }
                        }
                    },
                    //Type=18(Rcd Sub-Test);ID=18(RCD sub-Test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 18,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 41),
                            new TranslatedEntity(TranslatingEntityType.Result, 35),
                            new TranslatedEntity(TranslatingEntityType.Limit, 16)
                        }
                    },
                    //Type=11(BondingResistor subTest);ID=11(BondingResistor subTest)
                    new TranslatedSegment
                    {
                        SegmentNumber = 11,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 114),
                            new TranslatedEntity(TranslatingEntityType.Result, 115, 261),
                            new TranslatedEntity(TranslatingEntityType.Limit, 6),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 15),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 20)
                        }
                    }
                }
            });

            //1.2) AutoBS7671Sequence_Step
            AutoSequenceObjects.Add(new TranslatedTestGroup
            {
                GroupName = "AutoBS7671Sequence_Step",
                GroupCode = 111,
                GroupNumber = 2,
                Segments =
                {
                    //Type=2 (Generic sub-test) ;ID=1(BS7671 sub-test)
                    new TranslatedSegment
                    {
                        // The second group shares segments 2, 17 and 18 with the first. In place
                        // of segment 11 it has segment 16 followed by segment 94, which carries
                        // result 253 and limit 3.
                        SegmentNumber = 2,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 1)
                        }
                    },
                    //Type=17(ZLOOP sub_test);ID=17(ZLoop sub_test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 17,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 205, 269),
                            new TranslatedEntity(TranslatingEntityType.Result, 34, 270),
                            new TranslatedEntity(TranslatingEntityType.Limit, 13),
                            new TranslatedEntity(TranslatingEntityType.Limit, 14),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 108),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 28),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 29),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 166)
                            {
                                RegionMask = new RegionChildMask
                                    {Region = 4000, ChildMask = 2048}
                            }
                        }
                    },
                    //Type=18(Rcd Sub-Test);ID=18(RCD sub-Test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 18,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 41),
                            new TranslatedEntity(TranslatingEntityType.Result, 35),
                            new TranslatedEntity(TranslatingEntityType.Limit, 16)
                        }
                    },
                    //Type=16(IR sub-test);ID=16(IR sub-test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 16,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 34, 271),
                            new TranslatedEntity(TranslatingEntityType.Result, 205, 261)
                        }
                    },
                    //Type=94(Visual inspection subTest);ID=94(VisualInspection subTest)
                    new TranslatedSegment
                    {
                        SegmentNumber = 94,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 253),
                            new TranslatedEntity(TranslatingEntityType.Limit, 3)
                        }
                    }
                }
            });

            //1.3) AutoBS7671Sequence_Step_PreTest_Auto
            AutoSequenceObjects.Add(new TranslatedTestGroup
            {
                GroupName = "AutoBS7671Sequence_Step_PreTest_Auto",
                GroupCode = 112,
                GroupNumber = 3,
                Segments =
                {
                    //Type=2 (Generic sub-test) ;ID=1(BS7671 sub-test)
                    new TranslatedSegment
                    {
                        // The third group matches the second except that segment 15 replaces
                        // segment 16. Segment 15 lists the same two results with the same second
                        // numbers.
                        SegmentNumber = 2,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 1)
                        }
                    },
                    //Type=17(ZLOOP sub_test);ID=17(ZLoop sub_test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 17,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 205, 269),
                            new TranslatedEntity(TranslatingEntityType.Result, 34, 270),
                            new TranslatedEntity(TranslatingEntityType.Limit, 13),
                            new TranslatedEntity(TranslatingEntityType.Limit, 14),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 108),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 28),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 29),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 166)
                            {
                                RegionMask = new RegionChildMask
                                    {Region = 4000, ChildMask = 2048}
                            }
                        }
                    },
                    //Type=18(Rcd Sub-Test);ID=18(RCD sub-Test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 18,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 41),
                            new TranslatedEntity(TranslatingEntityType.Result, 35),
                            new TranslatedEntity(TranslatingEntityType.Limit, 16)
                        }
                    },
                    //Type=15(CreepAge sub-test);ID=15(CreepAge sub-test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 15,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 34, 271),
                            new TranslatedEntity(TranslatingEntityType.Result, 205, 261)
                        }
                    },
                    //Type=94(Visual inspection subTest);ID=94(VisualInspection subTest)
                    new TranslatedSegment
                    {
                        SegmentNumber = 94,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 253),
                            new TranslatedEntity(TranslatingEntityType.Limit, 3)
                        }
                    }
                }
            });

            //1.4) AutoBS7671Sequence_Fault_Loop
            AutoSequenceObjects.Add(new TranslatedTestGroup
            {
                GroupName = "AutoBS7671Sequence_Fault_Loop",
                GroupCode = 113,
                GroupNumber = 4,
                Segments =
                {
                    //Type=2 (Generic sub-test) ;ID=1(BS7671 sub-test)
                    new TranslatedSegment
                    {
                        // The fourth group drops segments 11, 15, 16 and 94. Its order is 2, 18,
                        // 93, 92 and then 17, so segment 17 comes last here, unlike in the other
                        // groups.
                        SegmentNumber = 2,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 1)
                        }
                    },
                    //Type=18(Rcd Sub-Test);ID=18(RCD sub-Test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 18,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 41),
                            new TranslatedEntity(TranslatingEntityType.Result, 35),
                            new TranslatedEntity(TranslatingEntityType.Limit, 16)
                        }
                    },
                    //Type=93(Earth elecrode sub-test);ID=93(Earth electrode sub-test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 93,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 251),
                            new TranslatedEntity(TranslatingEntityType.Result, 252),
                            new TranslatedEntity(TranslatingEntityType.Limit, 63)
                        }
                    },
                    //Type=92(Loop nad sust loop calcul from rs and rn(Multi));ID=92(Loop And sust loop calcul from rs and rn)
                    new TranslatedSegment
                    {
                        SegmentNumber = 92,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 246),
                            new TranslatedEntity(TranslatingEntityType.Result, 247),
                            new TranslatedEntity(TranslatingEntityType.Result, 248),
                            new TranslatedEntity(TranslatingEntityType.Result, 249),
                            new TranslatedEntity(TranslatingEntityType.Limit, 61),
                            new TranslatedEntity(TranslatingEntityType.Limit, 62),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 137),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 135)
                        }
                    },
                    //Type=17(ZLOOP sub_test);ID=17(ZLoop sub_test)
                    new TranslatedSegment
                    {
                        SegmentNumber = 17,
                        Items =
                        {
                            new TranslatedEntity(TranslatingEntityType.Result, 205, 269),
                            new TranslatedEntity(TranslatingEntityType.Result, 34, 270),
                            new TranslatedEntity(TranslatingEntityType.Limit, 13),
                            new TranslatedEntity(TranslatingEntityType.Limit, 14),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 108),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 28),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 29),
                            new TranslatedEntity(TranslatingEntityType.MeasParameter, 166)
                            {
                                RegionMask = new RegionChildMask
                                    {Region = 4000, ChildMask = 2048}
                            }
                        }
                    }
                }
            });
            #endregion
        }

        /// <summary>
        /// Translate from string
        /// </summary>
        public static IciTest TranslateString(string[] dataIn, int? protVer, int masterRegion,
            long childRegionMask, List<MeasurementTranslateError> errors)
        {
            // DefinedObjects is built only when it is empty, so the first translation pays for
            // CreateTranslatorList and later calls reuse the list.
            if (!DefinedObjects.Any()) CreateTranslatorList();
            // Field 1 holds the function id and field 2 the sub-function id. int.Parse throws on
            // non-numeric text, and an array with fewer than three entries throws on indexing.
            var measId =
                int.Parse(dataIn[1]); //we retries the measId
            var subMeasId =
                int.Parse(dataIn[2]); //we retries the subMesID
            // An object matches only when its FunctionIds contain measId and its SubFunctionIds
            // contain subMeasId.
            var matchingObjects = DefinedObjects.Where(x => (x.FunctionIds.Contains(measId)) && x.SubFunctionIds.Contains(subMeasId))
                .ToList(); //we selects the defined objects from the list
            // No match and several matches both raise the same exception, so each id pair must
            // identify exactly one defined object.
            if (matchingObjects.Count != 1) throw new Exception("Test type is unknown");
            // The full record array is passed on so the chosen object reads its own fields, always
            // with ToggleState.Disabled.
            return matchingObjects[0].TranslateFromString(dataIn, protVer, masterRegion, childRegionMask, errors,
                ToggleState.Disabled);
        }

        /// <summary>
        /// Produces the display string for one entity value in up to four steps. The value may
        /// first be skipped, returning null. It is then decoded with GetDecodedValue and, if
        /// requested, replaced through the entity's Substitutions. Finally, when unitDecoding is
        /// true, the unit code of the entity's display info is appended and the result is passed to
        /// ValueAndUnitHandler.
        /// </summary>
        internal static string GetModifiedString(int entityId, string value,
            TranslatingEntityType translatorFamilly, bool toBeTranslated = false, bool canBeskipedOnEmpty = true,
            bool unitDecoding = true)
        {
            var valueToBeDisplayed = value;
            if (canBeskipedOnEmpty)
            {
                // With canBeskipedOnEmpty set, a value that TranslatingRulesCheck treats as
                // skippable returns null, and callers must handle that null.
                if (TranslatingRulesCheck.CanBeSkipedOnEmpty(valueToBeDisplayed)) return null;
            }
            valueToBeDisplayed = GetDecodedValue(valueToBeDisplayed);
            // Substitution works on the decoded, trimmed value, and is only attempted when IsEmpty
            // reports the value as not empty.
            if (toBeTranslated)
            {
                //we are asked to translate the value
                valueToBeDisplayed = valueToBeDisplayed.TrimStart().TrimEnd();
                if (!TranslatingRulesCheck.IsEmpty(valueToBeDisplayed))
                {
                    // The entity registry entry is looked up by family and id, and its
                    // Substitutions map the raw instrument text to the replacement text.
                    var refTranslation = EntityTypeRegistry
                        .Find(translatorFamilly, Convert.ToInt32(entityId));
                    valueToBeDisplayed = refTranslation
                        .Substitutions[valueToBeDisplayed]; //replace the value by the good one
                }
            }

            //If we response false, we should not treat value with unit
            if (!unitDecoding) return valueToBeDisplayed;
            // Only MeasParameter, Limit and Result get a unit; any other family returns the
            // decoded value as it is. In each case the entity id must exist in the matching
            // DataDisplayInfos list, because First throws InvalidOperationException when nothing
            // matches.
            switch (translatorFamilly)
            {
                case TranslatingEntityType.MeasParameter:
                    // Measurement parameters take their unit from MeasurementParameterInfoList.
                    var unitInfo = DataDisplayInfos.MeasurementParameterInfoList.First(x => x.Id == entityId).Unit;
                    // The coded unit is appended with no separator before parsing. For example,
                    // value "0.5" with coded unit "U" becomes "0.5U", which GetDataValueWithUnit
                    // then turns into the final text. An empty unit code leaves the value as it is
                    // before that call.
                    if (unitInfo.CodedValue != "")
                        valueToBeDisplayed += unitInfo.CodedValue;
                    valueToBeDisplayed =
                        ValueAndUnitHandler.GetDataValueWithUnit(valueToBeDisplayed);
                    break;
                case TranslatingEntityType.Limit:
                    // Limits use MeasurementResultLimitInfoList, which is a different list from
                    // the result list below, so the same id can carry different units in the two
                    // families.
                    var limitUnitInfo =
                        DataDisplayInfos.MeasurementResultLimitInfoList.First(x => x.Id == entityId)
                            .Unit;
                    if (limitUnitInfo.CodedValue != "")
                        valueToBeDisplayed += limitUnitInfo.CodedValue;
                    valueToBeDisplayed =
                        ValueAndUnitHandler.GetDataValueWithUnit(valueToBeDisplayed);
                    break;
                case TranslatingEntityType.Result:
                    // Results use MeasurementResultInfoList, with the same append-then-parse
                    // handling as the other two families.
                    var resultUnitInfo =
                        DataDisplayInfos.MeasurementResultInfoList.First(x => x.Id == entityId)
                            .Unit;
                    if (resultUnitInfo.CodedValue != "")
                        valueToBeDisplayed += resultUnitInfo.CodedValue;
                    valueToBeDisplayed =
                        ValueAndUnitHandler.GetDataValueWithUnit(valueToBeDisplayed);
                    break;
            }

            return valueToBeDisplayed;
        }

        /// <summary>
        /// Chooses a measure key from the sub-function id and adds it as parameter 166 or 233 to
        /// the test's measurement, depending on the region settings. Only sub-function ids 19, 20
        /// and 21 have a key; any other id leaves the key empty. For a master region other than
        /// 4000 nothing is added at all.
        /// </summary>
        public static void ManageParameter_166_233(int subFunctId, int masterRegion,
            long childRegionMask, IciSingleTest singleTest)
        {
            var measureKey = "";
            switch (subFunctId)
            {
                case 19:
                    measureKey = "Meas.IR.VposNeut#2";
                    break;
                case 20:
                    measureKey = "Meas.IR.VnegNeut#2";
                    break;
                case 21:
                    measureKey = "Meas.IR.VLL#2";
                    break;
            }

            // Within region 4000, child bit 2048 decides the parameter. With the bit set the key
            // goes to parameter 166; without it the key goes to parameter 233, created with all
            // three flags false. Either way, nothing is added in this block when the key is empty.
            if (masterRegion == 4000)
            {
                if ((childRegionMask & 2048) == 2048)
                {
                    if (measureKey != "")
                        Mi3102TranslatorDefinedObjects.AddParameterToMeasurement(
                            singleTest.Measurement,
                            GetParameter(166, measureKey, false, true, true));
                }
                else
                {
                    if (measureKey != "")
                        Mi3102TranslatorDefinedObjects.AddParameterToMeasurement(singleTest.Measurement,
                            GetParameter(233, measureKey, false, false, false));
                }
            }
            // (childRegionMask & 1) == childRegionMask is true only for masks 0 and 1. Example:
            // with mask 1 and sub-function 19, bit 2048 is clear, so the block above adds
            // parameter 233 with "Meas.IR.VposNeut#2". This block then also adds parameter 166
            // with the same key. With mask 2049 the block above adds 166, and this test fails
            // because 2049 & 1 is 1.
            if (masterRegion == 4000 && (childRegionMask & 1) == childRegionMask)
            {
                Mi3102TranslatorDefinedObjects.AddParameterToMeasurement(
                    singleTest.Measurement,
                    GetParameter(166, measureKey, false, true, true));
            }
        }

        #endregion
    }
}
