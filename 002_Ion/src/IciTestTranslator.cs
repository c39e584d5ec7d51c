using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using System;
using System.Collections.Generic;

/// <summary>
/// Translator for an inspection
/// </summary>
internal class IciTestTranslator : TranslatorDefinedObject
{
    /// <summary>
    /// Constructor for Inspection Translator
    /// </summary>
    /// <param name="definedIndex">Positions of the defined values</param>
    /// <param name="automaticIndex">Positions of the automatic values</param>
    /// <param name="subinspectionCount">Number of subinspections</param>
    /// <param name="owner">Owner name</param>
    public IciTestTranslator(IEnumerable<int> definedIndex,
                          IEnumerable<int> automaticIndex,
                          int subinspectionCount,
                          string owner)
        : base(definedIndex, automaticIndex, subinspectionCount, owner)
    {
        PossitionIndexes.MeasurementIndex = 2;
    }
    /// <summary>
    /// Implementation of Translate from string.
    /// </summary>
    /// <param name="fieldValues">The list of string with values</param>
    /// <param name="measurementIndex">The measurement index</param>
    /// <param name="measurementOffset">The measurement offset</param>
    /// <param name="millisecondsTime">The Time</param>
    /// <param name="currentErrors">list of current errors</param>
    /// <param name="instructionType">Type of instruction</param>
    /// <returns><see cref="IciTest"/></returns>
    public override IciTest TranslateFromString(string[] fieldValues, int? measurementIndex, int measurementOffset, long millisecondsTime, List<MeasurementTranslateError> currentErrors, ToggleState instructionType)
    {
        IciTest result = new IciSingleTest(new IciMeasurement
        {
            MeasurementId = this.DataDisplayFunctionId,
        });
        // A predefined inspection replaces the single test, so the measurement built above is
        // dropped when the toggle is enabled.
        var isPredefined = instructionType == ToggleState.Enabled;
        if (isPredefined)
        {
            result = new IciPredefinedInspection();
        }
        // The status field sits at the measurement position plus the defined offset, so changing
        // MeasurementIndex in the constructor moves where the status is read from.
        var statusString = fieldValues[PossitionIndexes.MeasurementIndex + PossitionIndexes.DefinedIndex];
        // The raw text is mapped through CodeAliases before being parsed as an integer, so a
        // status string with no alias entry fails here instead of producing a default status.
        result.Status = (GeneralStatus)Convert.ToInt32(CodeTables.CodeAliases[statusString]);
        // The callback is copied to a local first so the null check and the call use the same
        // delegate.
        TranslatorDefinedObject.TranslateFunctionCallBack function = this.TranslateFunction;
        if (function != null)
        {
            // No measurement index is passed to the callback; it fills the rest of the result from
            // the raw fields.
            function(this, default(int?), result, fieldValues, measurementOffset, millisecondsTime, currentErrors);
        }
        return result;
    }
}
