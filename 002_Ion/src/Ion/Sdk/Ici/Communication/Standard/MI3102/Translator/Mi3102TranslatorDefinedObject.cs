/*
 * Turns a split MI3102 result record into an ICI test. The constructor fixes an index offset.
 * TranslateFromString picks the test type, reads the status field through a registry substitution
 * table, and then passes the record to the optional TranslateFunction callback for its other
 * fields.
 */
namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
    using System;
    using System.Collections.Generic;
    using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
    using Ion.Sdk.Ici.Data;
    using Ion.Sdk.Ici.Data.Tests;
    using Ion.Sdk.Ddr;

    /// <summary>
    /// Implementation of TranslatorDefinedObject.
    /// </summary>
    internal class Mi3102TranslatorDefinedObject : TranslatorDefinedObject
    {
        public Mi3102TranslatorDefinedObject(IEnumerable<int> functionIds, IEnumerable<int> subFunctionIds, int dataDisplayFunctId, string name)
            : base(functionIds, subFunctionIds, dataDisplayFunctId, name)
        {
            // With d set to 2, the status field is read from dataIn[2 + c].
            PossitionIndexes.d = 2;
        }

        public override IciTest TranslateFromString(string[] dataIn, int? protVer, int masterRegion, long childRegionMask, List<MeasurementTranslateError> errors, ToggleState testType)
        {
            IciTest test = new IciSingleTest(new Data.Measurements.IciMeasurement { MeasurementId = DataDisplayFunctionId });
            var retRng = testType == ToggleState.Enabled;
            // When enabled, a predefined inspection replaces the single test, so the measurement
            // built above is dropped.
            if (retRng)
                test = new IciPredefinedInspection();
            var status = dataIn[PossitionIndexes.d + PossitionIndexes.c];
            test.Status = GetGeneralStatusFromDictionary(status);


            Mi3102TranslatorDefinedObject.TranslateFunctionCallBack translate = TranslateFunction;
            // If no callback is set, the test keeps only its type and status.
            translate?.Invoke(this, protVer, test, dataIn, masterRegion, childRegionMask, errors);

            return test;
        }

        internal static GeneralStatus GetGeneralStatusFromDictionary(string statusValue)
        {
            TranslatingEntityDescriptor dictionary;
            GeneralStatus status;
            dictionary = EntityTypeRegistry.Find(TranslatingEntityType.GeneralStatus, -1);
            // The raw status text is mapped to its substituted value, parsed as an integer and
            // cast to GeneralStatus.
            status = (GeneralStatus)Convert.ToInt32(dictionary.Substitutions[statusValue]);
            return status;
        }
    }
}
