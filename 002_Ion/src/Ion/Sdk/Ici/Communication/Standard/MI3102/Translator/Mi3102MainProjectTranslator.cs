/*
 * Adapts BaseMainProjectTranslator to the MI3102. Test translation and auto-test assembly are
 * forwarded to the static helper Mi3102TranslatorDefinedObjects, and general-status lookup to
 * Mi3102TranslatorDefinedObject. Every argument is passed through unchanged, and each result is
 * returned as the helper gives it. PV module translation is not available for this instrument.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using GeneralStatus = Ion.Sdk.Ddr.GeneralStatus;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
    internal class Mi3102MainProjectTranslator : BaseMainProjectTranslator
    {
        protected override IciTest TranslateString(string[] dataIn, int? protVer, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors)
        {
            return Mi3102TranslatorDefinedObjects.TranslateString(dataIn, protVer, masterRegion, childRegionMask, errors);
        }

        protected override IciMeasurement TranslateToAutoTest(List<IciMeasurement> measurements, int autoTestId, RegionChildMask regionChMask)
        {
            return Mi3102TranslatorDefinedObjects.TranslateToAutoTest(measurements, autoTestId, regionChMask);
        }

        protected override IciPvModule TranslatePvModuleString(string[] data, IciRegion region)
        {
            // Any call to translate a PV module string throws NotSupportedException, so PV module
            // data must not be routed to this translator.
            throw new NotSupportedException();
        }

        protected override GeneralStatus GetGeneralStatusFromDictionary(string statusValue)
        {
            return Mi3102TranslatorDefinedObject.GetGeneralStatusFromDictionary(statusValue);
        }
    }
}
