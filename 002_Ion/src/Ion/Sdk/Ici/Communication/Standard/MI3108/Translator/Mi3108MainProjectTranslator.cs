/*
 * Plugs MI3108 behaviour into the shared main-project translation by overriding its hooks. Test
 * rows, auto-test grouping and PV module rows each go straight to the MI3108 measurement
 * translator, while status text is mapped through the MI3102 dictionary. The class holds no state,
 * so each result depends only on the arguments the base class supplies.
 */
using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Modules;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ici.Communication.Standard.MI3108.Translator
{
    internal class Mi3108MainProjectTranslator : BaseMainProjectTranslator
    {
        /// <summary>
        /// Passes the region masks and the shared error list through unchanged, so any errors the
        /// measurement translator adds reach the base caller.
        /// </summary>
        protected override IciTest TranslateString(string[] dataIn, int? protVer, int regionMask, long childRegionMask,
            List<MeasurementTranslateError> errors)
        {
            return Mi3108MeasurementTranslator.TranslateTest(dataIn, protVer, regionMask,
                childRegionMask, errors);
        }

        protected override IciMeasurement TranslateToAutoTest(List<IciMeasurement> measurements, int autoTestId,
            RegionChildMask regionChMask)
        {
            return Mi3108MeasurementTranslator.BuildMeasurement(measurements, autoTestId, regionChMask);
        }

        protected override IciPvModule TranslatePvModuleString(string[] data, IciRegion region)
        {
            return Mi3108MeasurementTranslator.BuildPvModule(data, region);
        }

        protected override GeneralStatus GetGeneralStatusFromDictionary(string statusValue)
        {
            return Mi3102TranslatorDefinedObject.GetGeneralStatusFromDictionary(statusValue);
        }
    }
}
