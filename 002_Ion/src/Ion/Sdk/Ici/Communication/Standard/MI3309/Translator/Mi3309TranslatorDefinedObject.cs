/*
 * Turns one record's text fields into a test object. It builds a single measurement test, or a
 * predefined inspection when the toggle is enabled, and sets its status by looking the status
 * field up in a registry entry's attributes. It then hands the test to the optional translate
 * callback to fill in the rest.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Translator
{
    internal class Mi3309TranslatorDefinedObject : TranslatorDefinedObject
    {
        public Mi3309TranslatorDefinedObject(IEnumerable<int> functionIds, IEnumerable<int> subFunctionIds, int dataDisplayFunctId, string name)
            : base(functionIds, subFunctionIds, dataDisplayFunctId, name)
        {
            // Status is read at dataIn[Status + DataStart], so with DataStart 3 the status text is
            // taken from index 5.
            PossitionIndexes.Status = 2;
        }

        public override IciTest TranslateFromString(string[] dataIn, int? protVer, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors, ToggleState testType)
        {
            IciTest test = new IciSingleTest(new IciMeasurement() { MeasurementId = DataDisplayFunctionId });
            // Only Enabled swaps in the inspection; the measurement test built above is then
            // dropped.
            if (testType == ToggleState.Enabled)
                test = new IciPredefinedInspection() { InspectionId = DataDisplayFunctionId };
            string statusStr = dataIn[PossitionIndexes.Status + PossitionIndexes.DataStart];
            test.Status = GetGeneralStatusFromDictionary(statusStr);
            TranslateFunction?.Invoke(this, null, test, dataIn, masterRegion, childRegionMask, errors);

            return test;
        }

        internal static GeneralStatus GetGeneralStatusFromDictionary(string statusValue)
        {
            GeneralStatus result;

            CacheEntry entry = EntryRegistry.Find(ProcessingStage.Finishing, -1);

            // The finishing-stage entry keyed -1 maps raw status strings to values. The value for
            // this string is converted to int and cast to GeneralStatus.
            result = (GeneralStatus)Convert.ToInt32(entry.Attributes[statusValue]);

            return result;
        }
    }
}
