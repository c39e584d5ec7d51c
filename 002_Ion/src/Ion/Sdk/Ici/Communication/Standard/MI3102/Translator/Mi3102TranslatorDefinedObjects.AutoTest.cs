/*
 * Combines separately taken measurements into one auto-test measurement, using the static
 * AutoSequenceObjects groups. TranslateToAutoTest picks a group by autoTestId. Each segment of
 * that group names a source measurement, and each item in a segment copies one result, parameter
 * or limit from it into the combined measurement. An item either keeps the entity's id or
 * renumbers it, and it can be limited to a region and child mask. GetParameter, GetResult and
 * GetLimit wrap the strings returned by GetModifiedString into ICI objects for their entity type.
 * All lists are static, so every caller shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.VintageGenObjects;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
    internal partial class Mi3102TranslatorDefinedObjects
    {
        /// <summary>
        /// Shared by every caller; AddRange in CreateTranslatorList appends to it without clearing,
        /// so each extra call adds the entries again.
        /// </summary>
        private static readonly List<TranslatorDefinedObject> DefinedObjects = new List<TranslatorDefinedObject>();

        /// <summary>
        /// Fills DefinedObjects with the measurement definitions of the Eurotest translator, which are built
        /// of Mi3102TranslatorDefinedObject entries.
        /// </summary>
        private static void CreateTranslatorList()
        {
            DefinedObjects.AddRange(Mi3108MeasurementTranslator.DefinedObjects);
        }

        /// <summary>
        /// Filled lazily by the first TranslateToAutoTest call that finds it empty; if filling adds
        /// nothing, filling is tried again on every call.
        /// </summary>
        private static readonly List<TranslatedTestGroup> AutoSequenceObjects =
            new List<TranslatedTestGroup>();

        /// <summary>
        /// A null from GetModifiedString gives null here; otherwise the value is wrapped with
        /// IsValueWithUnit set to unitDecoding.
        /// </summary>
        internal static IciBaseParameterWithGeneralValue GetParameter(int entityId,
            string value,
            bool toBeTranslated = false,
            bool canBeskipedOnEmpty = true,
            bool unitDecoding = true)
        {
            var retval = GetModifiedString(entityId, value, TranslatingEntityType.MeasParameter, toBeTranslated,
                canBeskipedOnEmpty, unitDecoding);

            if (retval != null)
                return new IciBaseParameterWithGeneralValue(entityId, retval)
                    {BoolDefines = {IsValueWithUnit = unitDecoding}};

            return null;
        }

        internal static IciMeasurementResult GetResult(int entityId,
            string value,
            bool toBeTranslated = false,
            bool canBeskipedOnEmpty = true,
            bool unitDecoding = true)
        {
            var result = GetModifiedString(entityId, value, TranslatingEntityType.Result, toBeTranslated,
                canBeskipedOnEmpty, unitDecoding);

            if (result != null)
                return new IciMeasurementResult(entityId, result) {BoolDefines = {IsValueWithUnit = unitDecoding}};

            return null;
        }

        internal static IciMeasurementLimit GetLimit(int entityId,
            string value,
            bool toBeTranslated = false,
            bool canBeskipedOnEmpty = true,
            bool unitDecoding = true)
        {
            var result = GetModifiedString(entityId, value, TranslatingEntityType.Limit, toBeTranslated,
                canBeskipedOnEmpty, unitDecoding);

            if (result != null)
                return new IciMeasurementLimit(entityId, result) {BoolDefines = {IsValueWithUnit = unitDecoding}};

            return null;
        }

        internal static string GetDecodedValue(string value)
        {
            var ups = TranslatingRulesCheck.ReplaceEncodedValues(value);
            return ups;
        }

        public static IciMeasurement TranslateToAutoTest(List<IciMeasurement> measurements,
            int autoTestId,
            RegionChildMask regionChMask)
        {
            if (!AutoSequenceObjects.Any()) CreateAutoTestTranslatorList();

            // SingleOrDefault throws if two groups share the same GroupNumber; an unknown number
            // gives null.
            var automationTestTranslator =
                AutoSequenceObjects.SingleOrDefault(x => x.GroupNumber == autoTestId);


            if (automationTestTranslator == null) return null;

            // The combined measurement takes its id from the group's GroupCode, not its
            // GroupNumber.
            var retval = new IciMeasurement() {MeasurementId = Convert.ToInt32(automationTestTranslator.GroupCode)};
            foreach (var measurementTranlatorInfo in automationTestTranslator.Segments)
            {
                // A segment whose measurement was not supplied is skipped, and two measurements
                // with the same id make SingleOrDefault throw.
                var mes = measurements.SingleOrDefault(x => x.MeasurementId == measurementTranlatorInfo.SegmentNumber);

                if (mes == null) continue;

                foreach (var measurementLinkInfo in measurementTranlatorInfo.Items)
                {
                    // An item with a mask is kept only for the same region and only if every child
                    // bit it requires is set in the caller's mask; e.g. item 0101 with caller 0111
                    // gives 0101 and is kept, while caller 0011 gives 0001 and it is skipped.
                    if (measurementLinkInfo.RegionMask != null)
                    {
                        if (measurementLinkInfo.RegionMask.Region != regionChMask.Region) continue;

                        if ((measurementLinkInfo.RegionMask.ChildMask & regionChMask.ChildMask) !=
                            measurementLinkInfo.RegionMask.ChildMask) continue;
                    }

                    switch (measurementLinkInfo.EntityType)
                    {
                        case TranslatingEntityType.Result:
                            // The source entity is found by EntityId when that is set, otherwise
                            // by StartPosition.
                            var result = mes.Results.SingleOrDefault(x =>
                                x.ResultId == (measurementLinkInfo.EntityId != null
                                    ? measurementLinkInfo.EntityId.GetValueOrDefault()
                                    : measurementLinkInfo.StartPosition));

                            if (result == null)
                                break;

                            // With EntityId the copy keeps its id; without it, a new result is
                            // built whose id is Length and whose value is the source's. For
                            // example, StartPosition 3 and Length 7 turn source result 3 into
                            // result 7.
                            if (measurementLinkInfo.EntityId != null)
                            {
                                var existRes = (IciMeasurementResult) result.Copy();

                                // The copy gets its own VintageBoolDefines, built from the
                                // source's flags.
                                existRes.BoolDefines = new VintageBoolDefines(result.BoolDefines);

                                retval.Results.Add(existRes);
                            }
                            else
                            {
                                var newRes = new IciMeasurementResult(measurementLinkInfo.Length,
                                    result.Value);

                                newRes.BoolDefines = new VintageBoolDefines(result.BoolDefines);
                                retval.Results.Add(newRes);
                            }

                            break;

                        case TranslatingEntityType.MeasParameter:
                            // Without an EntityId, the parameter is looked up by StartPosition.
                            var par = mes.Parameters.SingleOrDefault(x =>
                                x.ParameterId == (measurementLinkInfo.EntityId != null
                                    ? measurementLinkInfo.EntityId.GetValueOrDefault()
                                    : measurementLinkInfo.StartPosition));

                            if (par == null)
                                break;

                            if (measurementLinkInfo.EntityId != null)
                            {
                                var existPar = par.Copy() as IciBaseParameterWithGeneralValue;
                                existPar.BoolDefines = new VintageBoolDefines(par.BoolDefines);
                                retval.Parameters.Add(existPar);
                            }
                            else
                            {
                                // Length becomes the new parameter's id, matching the renumbering
                                // used for results.
                                var newPar = new IciBaseParameterWithGeneralValue(measurementLinkInfo
                                    .Length, (par as IciBaseParameterWithGeneralValue).Value);
                                newPar.BoolDefines = new VintageBoolDefines(par.BoolDefines);
                                retval.Parameters.Add(newPar);
                            }

                            break;

                        case TranslatingEntityType.Limit:
                            // Without an EntityId, the limit is looked up by StartPosition.
                            var lim = mes.Limits.SingleOrDefault(x =>
                                x.LimitId == (measurementLinkInfo.EntityId != null
                                    ? measurementLinkInfo.EntityId.GetValueOrDefault()
                                    : measurementLinkInfo.StartPosition));

                            if (lim == null)
                                break;

                            if (measurementLinkInfo.EntityId != null)
                            {
                                var existLim = (IciMeasurementLimit) lim.Copy();
                                existLim.BoolDefines = new VintageBoolDefines(lim.BoolDefines);
                                retval.Limits.Add(existLim);
                            }
                            else
                            {
                                // Same renumbering as for results: Length becomes the new limit's
                                // id.
                                var newRes = new IciMeasurementLimit(measurementLinkInfo.Length,
                                    lim.Value);
                                newRes.BoolDefines = new VintageBoolDefines(lim.BoolDefines);
                                retval.Limits.Add(newRes);
                            }

                            break;
                    }
                }
            }

            // Null comes back only for an unknown group; otherwise the measurement is returned
            // even when no item matched and its lists stay empty.
            return retval;
        }
    }
}
