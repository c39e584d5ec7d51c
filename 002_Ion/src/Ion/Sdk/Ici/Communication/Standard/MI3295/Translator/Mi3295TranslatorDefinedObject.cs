/*
 * Turns one split MI3295 record into an ICI test. TranslateFromString builds the test and sets its
 * status from the record, then hands the remaining fields to the TranslateFunction attached to
 * this object.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3295.Translator
{
    using System;
    using System.Collections.Generic;
    using BaseTranslator;
    using Ion.Sdk.Ici.Data;
    using Data.Tests;

    // This class is used when the Instrument communicate with Translator MI3295. It's used to translate measurement and/or inspection
    internal class Mi3295TranslatorDefinedObject : TranslatorDefinedObject
    {
        public Mi3295TranslatorDefinedObject(IEnumerable<int> functionIds, IEnumerable<int> subFunctionIds, int dataDisplayFunctId, string name) : base(functionIds, subFunctionIds, dataDisplayFunctId, name)
        {
            // Fields are read at IndexOffset plus a position, so with 2 here position 3 reads
            // dataIn[5].
            PossitionIndexes.IndexOffset = 2;
        }

        public override IciTest TranslateFromString(string[] dataIn, int? protVer, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors, ToggleState testType)
        {
            IciTest samp = new IciSingleTest(new Data.Measurements.IciMeasurement() { MeasurementId = DataDisplayFunctionId });

            if (testType == ToggleState.Enabled) samp = new IciPredefinedInspection();

            // Status
            var param = dataIn[PossitionIndexes.IndexOffset + PossitionIndexes.StatusIndex];
            // The raw status string must be a key of the status table, or the dictionary indexer
            // throws KeyNotFoundException.
            samp.Status = (Ion.Sdk.Ddr.GeneralStatus)Convert.ToInt32(PropertiesTranslatorDictionaries.Mi3295StatusTranslationDictionary[param]);
            // protVer is always passed on as null; with no TranslateFunction set, only the id and
            // status are filled.
            TranslateFunction?.Invoke(this, null, samp, dataIn, masterRegion, childRegionMask, errors);

            return samp;
        }

    }
}
