/*
 * Builds translated measurements and PV modules from measurement data already read from the
 * device, driven by a static table of group definitions. BuildMeasurement finds a group by number,
 * then for each segment takes the matching source measurement and copies or rebuilds its results,
 * parameters and limits into a new measurement, filtered by region and child mask. The definition
 * table is shared static state, loaded lazily on the first BuildMeasurement call that finds it
 * empty. The other helpers forward lookups to Mi3102TranslatorDefinedObjects, swap decimal
 * separators to the current culture, turn a content line into a module and map placeholder names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data.VintageGenObjects;

internal partial class Mi3108MeasurementTranslator
{
    private static readonly List<TranslatorDefinedObject> translatorDefinedObjects = [];
    /// <summary>
    /// Group definitions shared by every call; BuildMeasurement fills this through
    /// InitializeDefinitions when it finds the list empty.
    /// </summary>
    private static readonly List<TranslatedTestGroup> measurementRecords = [];

    /// <summary>
    /// FindParameter, FindResult and FindLimit pass their flags unchanged to
    /// Mi3102TranslatorDefinedObjects, so the defaults here decide what a caller gets when it omits
    /// them.
    /// </summary>
    private static IciBaseParameterWithGeneralValue FindParameter(int id, string value, bool isExtended = false,
        bool isChild = true, bool isCondition = true)
    {
        var paramter = Mi3102TranslatorDefinedObjects.GetParameter(id, value, isExtended, isChild, isCondition);
        return paramter;
    }

    private static IciMeasurementResult FindResult(int id, string value, bool isExtended = false, bool isChild = true,
        bool isDefault = true)
    {
        var result = Mi3102TranslatorDefinedObjects.GetResult(id, value, isExtended, isChild, isDefault);
        return result;
    }

    private static IciMeasurementLimit FindLimit(int id, string value, bool isExtended = false, bool isChild = true,
        bool isDefault = true)
    {
        var limit = Mi3102TranslatorDefinedObjects.GetLimit(id, value, isExtended, isChild, isDefault);
        return limit;
    }

    public static IciMeasurement BuildMeasurement(List<IciMeasurement> measurements, int measurementId,
        RegionChildMask region)
    {
        // An empty list triggers loading, so if loading adds no groups it runs again on every
        // call.
        if (!measurementRecords.Any())
            InitializeDefinitions();

        // An unknown group number returns null to the caller; SingleOrDefault throws if two groups
        // share a number.
        var idStoreInfo = measurementRecords.SingleOrDefault(it => it.GroupNumber == measurementId);
        if (idStoreInfo == null)
            return null;

        // The group code, converted to an int, becomes the id of the new measurement.
        var retMeasurement = new IciMeasurement { MeasurementId = Convert.ToInt32(idStoreInfo.GroupCode) };

        foreach (var idsTemp in idStoreInfo.Segments)
        {
            // A segment whose source measurement is absent adds nothing; duplicate source ids make
            // SingleOrDefault throw.
            var measSingle = measurements.SingleOrDefault(it => it.MeasurementId == idsTemp.SegmentNumber);
            if (measSingle == null)
                continue;

            foreach (var tempInfo in idsTemp.Items)
            {
                // Items without a mask apply to every region. Otherwise the region must match and
                // every bit of the item mask must be set in the caller's: item 0b0101 with caller
                // 0b0111 gives 0b0101 and passes, with caller 0b0100 gives 0b0100 and is skipped.
                if (tempInfo.RegionMask != null)
                {
                    if (tempInfo.RegionMask.Region != region.Region)
                        continue;
                    if ((tempInfo.RegionMask.ChildMask & region.ChildMask) != tempInfo.RegionMask.ChildMask)
                        continue;
                }

                switch (tempInfo.EntityType)
                {
                    case TranslatingEntityType.Result:
                        // With an EntityId the source result is found by that id and copied whole;
                        // without one, StartPosition is the lookup key and a new result is built
                        // from Length and the source value.
                        var result =
                            measSingle.Results.SingleOrDefault(singleRes => singleRes.ResultId == (tempInfo.EntityId ?? tempInfo.StartPosition));
                        if (result == null)
                            break;

                        if (tempInfo.EntityId != null)
                        {
                            var ownTfr = result.Copy();
                            // The copy gets a new VintageBoolDefines built from the source's,
                            // rather than the source's own instance.
                            ownTfr.BoolDefines = new VintageBoolDefines(result.BoolDefines);

                            // Inside the switch, continue moves on to the next item of the inner
                            // loop, so an entry for which the != check finds a match is not added.
                            if (!retMeasurement.Results.All(innerCount => innerCount != ownTfr))
                                continue;

                            retMeasurement.Results.Add(ownTfr);
                        }
                        else
                        {
                            var ownTfr = new IciMeasurementResult(tempInfo.Length, result.Value);
                            ownTfr.BoolDefines = new VintageBoolDefines(result.BoolDefines);

                            if (!retMeasurement.Results.All(innerCount => innerCount != ownTfr))
                                continue;

                            retMeasurement.Results.Add(ownTfr);
                        }

                        break;

                    case TranslatingEntityType.MeasParameter:
                        // Parameters follow the same EntityId or StartPosition rule as results.
                        var param = measSingle.Parameters.SingleOrDefault(measSabc => measSabc.ParameterId == (tempInfo.EntityId ?? tempInfo.StartPosition));
                        if (param == null)
                            break;

                        if (tempInfo.EntityId != null)
                        {
                            var ownTfr = param.Copy();
                            ownTfr.BoolDefines = new VintageBoolDefines(param.BoolDefines);

                            if (!retMeasurement.Parameters.All(innerCount => innerCount != ownTfr))
                                continue;

                            retMeasurement.Parameters.Add(ownTfr);
                        }
                        else
                        {
                            // The source must be an IciBaseParameterWithGeneralValue; for any
                            // other type the as cast yields null and reading Value throws.
                            var ownTfr = new IciBaseParameterWithGeneralValue(tempInfo.Length,
                                (param as IciBaseParameterWithGeneralValue).Value);
                            ownTfr.BoolDefines = new VintageBoolDefines(param.BoolDefines);

                            var isAlreadyInList = false;
                            if (!retMeasurement.Parameters.All(innerCount => innerCount != ownTfr))
                                isAlreadyInList = true;

                            if (isAlreadyInList)
                                continue;

                            retMeasurement.Parameters.Add(ownTfr);
                        }

                        break;

                    case TranslatingEntityType.Limit:
                        // Limits follow the same EntityId or StartPosition rule as results.
                        var lim = measSingle.Limits.SingleOrDefault(limsAbc => limsAbc.LimitId == (tempInfo.EntityId ?? tempInfo.StartPosition));
                        if (lim == null)
                            break;

                        if (tempInfo.EntityId != null)
                        {
                            var ownTfr = lim.Copy();
                            ownTfr.BoolDefines = new VintageBoolDefines(lim.BoolDefines);

                            if (!retMeasurement.Limits.All(innerCount => innerCount != ownTfr))
                                continue;

                            retMeasurement.Limits.Add(ownTfr);
                        }
                        else
                        {
                            var ownTfr = new IciMeasurementLimit(tempInfo.Length, lim.Value);
                            ownTfr.BoolDefines = new VintageBoolDefines(lim.BoolDefines);

                            retMeasurement.Limits.Add(ownTfr);

                            var isAlreadyInList = false;
                            if (!retMeasurement.Limits.All(innerCount => innerCount != ownTfr))
                                isAlreadyInList = true;

                            if (isAlreadyInList)
                                continue;

                            retMeasurement.Limits.Add(ownTfr);
                        }

                        break;
                }
            }
        }

        return retMeasurement;
    }

    public static string NormalizeDecimalSeparators(string input)
    {
        string retStr;

        // The input is rewritten to the current culture's separator: "1,5" becomes "1.5" when the
        // separator is a dot, and "1.5" becomes "1,5" otherwise. A null input throws.
        if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
            retStr = input.Replace(",", ".");
        else
            retStr = input.Replace(".", ",");

        return retStr;
    }

    public static IciPvModule BuildPvModule(string[] contentLine, IciRegion region)
    {
        var measurement = new IciMeasurement();

        // Fills the empty measurement from the content line, passing 1 as the third argument.
        ParseMeasurementRecord(measurement, contentLine, 1);

        var module = new IciPvModule(32, region, "");

        // Only the first parsed parameter is used; if there is none, or it is not a generic-value
        // parameter, the module is returned with no values copied.
        var idInspGroupIdParameter = measurement.Parameters.FirstOrDefault() as IciBaseParameterWithGenericValue;
        if (idInspGroupIdParameter != null)
            foreach (var currValue in idInspGroupIdParameter.Values)
                ((IciBaseParameterWithGenericValue)module).Values.Add(
                    new IciBaseParameterWithGenericValue.GenericValue
                    {
                        Id = currValue.Id,
                        Value = currValue.Value
                    });

        return module;
    }

    internal static string ResolveDefaultValue(string input)
    {
        var checkedString = input;
        // The comparison is exact and case-sensitive; any other input, including null, is returned
        // unchanged.
        if (input == "!NAME" || input == "!NOM")
            checkedString = "NOM";
        return checkedString;
    }
}
