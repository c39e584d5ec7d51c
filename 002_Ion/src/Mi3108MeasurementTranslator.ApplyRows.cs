/*
 * Each method maps one split row onto the Measurement of the given test, which it casts to
 * IciSingleTest; the cast throws InvalidCastException for any other test type. Columns are chosen
 * by fixed offsets from definedObject.PossitionIndexes.d, and a few by the absolute index 2. Each
 * column's text goes to FindParameter, FindLimit or FindResult together with a numeric id, and
 * that call's outcome is passed to the matching Add...ToMeasurement method. All methods share one
 * signature, but uniqueId and errors are never read here, and index and flags are read only by
 * some. Any row shorter than the highest offset a method reads throws IndexOutOfRangeException.
 */
using System;
using System.Collections.Generic;

using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;

internal partial class Mi3108MeasurementTranslator
{
    private sealed partial class RowTranslator
    {
        /// <summary>
        /// Reads two adjacent columns: d+2 as a limit with id 3 and d+3 as a result with id 21. For
        /// example, with d = 4 the limit comes from fields[6] and the result from fields[7].
        /// </summary>
        internal void ApplyMeasurementFields(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            var singleTest = (IciSingleTest)test;

            var limitText = fields[definedObject.PossitionIndexes.d + 2];
            AddLimitToMeasurement(singleTest.Measurement, FindLimit(3, limitText, false, true, true));

            var resultText = fields[definedObject.PossitionIndexes.d + 3];
            AddResultToMeasurement(singleTest.Measurement, FindResult(21, resultText, false, true, true));
        }

        /// <summary>
        /// Needs fields.Length greater than d+8, because seven consecutive columns d+2 to d+8 are
        /// read.
        /// </summary>
        internal void ApplyMeasurementValues(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            var singleTest = (IciSingleTest)test;

            // Index 2 is absolute, so this parameter is read from the same column whatever d is.
            var parameterText = fields[2];
            AddParameterToMeasurement(singleTest.Measurement, FindParameter(25, parameterText, true, true, false));

            // The result ids do not rise with the column: d+2 to d+8 map to 97, 99, 101, 107, 108,
            // 103 and 105, in that order.
            var firstResult = fields[definedObject.PossitionIndexes.d + 2];
            AddResultToMeasurement(singleTest.Measurement, FindResult(97, firstResult, false, true, true));

            var secondResult = fields[definedObject.PossitionIndexes.d + 3];
            AddResultToMeasurement(singleTest.Measurement, FindResult(99, secondResult, false, true, true));

            var thirdResult = fields[definedObject.PossitionIndexes.d + 4];
            AddResultToMeasurement(singleTest.Measurement, FindResult(101, thirdResult, false, true, true));

            var fourthResult = fields[definedObject.PossitionIndexes.d + 5];
            AddResultToMeasurement(singleTest.Measurement, FindResult(107, fourthResult, false, true, true));

            var fifthResult = fields[definedObject.PossitionIndexes.d + 6];
            AddResultToMeasurement(singleTest.Measurement, FindResult(108, fifthResult, false, true, true));

            var sixthResult = fields[definedObject.PossitionIndexes.d + 7];
            AddResultToMeasurement(singleTest.Measurement, FindResult(103, sixthResult, false, true, true));

            var seventhResult = fields[definedObject.PossitionIndexes.d + 8];
            AddResultToMeasurement(singleTest.Measurement, FindResult(105, seventhResult, false, true, true));
        }

        /// <summary>
        /// Despite the name, the flags argument is not read. The limit uses the same column and id
        /// as ApplyMeasurementFields, and the results take the next three columns with ids 21, 22
        /// and 23.
        /// </summary>
        internal void ApplyMeasurementFlags(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            var singleTest = (IciSingleTest)test;

            var parameterText = fields[2];
            AddParameterToMeasurement(singleTest.Measurement, FindParameter(56, parameterText, true, true, false));

            var limitText = fields[definedObject.PossitionIndexes.d + 2];
            AddLimitToMeasurement(singleTest.Measurement, FindLimit(3, limitText, false, true, true));

            var firstResult = fields[definedObject.PossitionIndexes.d + 3];
            AddResultToMeasurement(singleTest.Measurement, FindResult(21, firstResult, false, true, true));

            var secondResult = fields[definedObject.PossitionIndexes.d + 4];
            AddResultToMeasurement(singleTest.Measurement, FindResult(22, secondResult, false, true, true));

            var thirdResult = fields[definedObject.PossitionIndexes.d + 5];
            AddResultToMeasurement(singleTest.Measurement, FindResult(23, thirdResult, false, true, true));
        }

        /// <summary>
        /// Starts at d+3, so column d+2 is skipped. The limit uses id 8, and d+4 to d+6 become
        /// results 43, 44 and 45.
        /// </summary>
        internal void ApplyMeasurementRanges(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            var singleTest = (IciSingleTest)test;

            var limitText = fields[definedObject.PossitionIndexes.d + 3];
            AddLimitToMeasurement(singleTest.Measurement, FindLimit(8, limitText, false, true, true));

            var firstResult = fields[definedObject.PossitionIndexes.d + 4];
            AddResultToMeasurement(singleTest.Measurement, FindResult(43, firstResult, false, true, true));

            var secondResult = fields[definedObject.PossitionIndexes.d + 5];
            AddResultToMeasurement(singleTest.Measurement, FindResult(44, secondResult, false, true, true));

            var thirdResult = fields[definedObject.PossitionIndexes.d + 6];
            AddResultToMeasurement(singleTest.Measurement, FindResult(45, thirdResult, false, true, true));
        }

        /// <summary>
        /// Performs the same first two steps as ApplyMeasurementRanges, with the same columns and
        /// ids, but stops after the first result.
        /// </summary>
        internal void ApplyMeasurementLimits(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            var singleTest = (IciSingleTest)test;

            var limitText = fields[definedObject.PossitionIndexes.d + 3];
            AddLimitToMeasurement(singleTest.Measurement, FindLimit(8, limitText, false, true, true));

            var resultText = fields[definedObject.PossitionIndexes.d + 4];
            AddResultToMeasurement(singleTest.Measurement, FindResult(43, resultText, false, true, true));
        }

        /// <summary>
        /// The columns match ApplyMeasurementRanges, but d+3 is split by suffix into two parameters
        /// instead of becoming a limit, and the first result uses id 46 instead of 43.
        /// </summary>
        internal void ApplySuffixedValues(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            var singleTest = (IciSingleTest)test;

            var suffixedText = fields[definedObject.PossitionIndexes.d + 3];
            // The second suffix is tested only if the first does not match. If neither matches, no
            // parameter is added, but the three results are still added.
            if (suffixedText.EndsWith(ResourceTextDecoder.DecodeText("", 59089)))
            {
                // Parameter 178 gets the suffix text itself. Parameter 23 gets the column with
                // every occurrence of the suffix removed, because Replace strips matches anywhere
                // in the text, not just at the end.
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(178, ResourceTextDecoder.DecodeText("", 59089), false, true, false));
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(23, suffixedText.Replace(ResourceTextDecoder.DecodeText("", 59089), string.Empty), false, true, true));
            }
            else if (suffixedText.EndsWith(ResourceTextDecoder.DecodeText("", 57497)))
            {
                // Same as the first branch, except the remaining text is passed with id 24 instead
                // of 23.
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(178, ResourceTextDecoder.DecodeText("", 57497), false, true, false));
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(24, suffixedText.Replace(ResourceTextDecoder.DecodeText("", 57497), string.Empty), false, true, true));
            }

            var firstResult = fields[definedObject.PossitionIndexes.d + 4];
            // Every occurrence of the decoded text is removed from the column before the lookup
            // with id 46.
            AddResultToMeasurement(singleTest.Measurement, FindResult(46, firstResult.Replace(ResourceTextDecoder.DecodeText("", 57657), string.Empty), false, true, true));

            var secondResult = fields[definedObject.PossitionIndexes.d + 5];
            AddResultToMeasurement(singleTest.Measurement, FindResult(44, secondResult, false, true, true));

            var thirdResult = fields[definedObject.PossitionIndexes.d + 6];
            AddResultToMeasurement(singleTest.Measurement, FindResult(45, thirdResult, false, true, true));
        }

        /// <summary>
        /// Adds one parameter chosen by bit 2048 of flags, then parameter, limit and result columns
        /// from d+2 to d+7. The last result is added only when its text passes a prefix check.
        /// </summary>
        internal void ApplyConditionalFields(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            var singleTest = (IciSingleTest)test;

            // With the bit set, id 166 is used; otherwise id 233 is used and the second boolean
            // argument is false. The decoded text passed is the same in both cases.
            if ((flags & 2048L) == 2048L)
            {
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(166, ResourceTextDecoder.DecodeText("", 60970), false, true, false));
            }
            else
            {
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(233, ResourceTextDecoder.DecodeText("", 60970), false, false, false));
            }

            // WriteRcdParams must run before the parameter choice below, because the
            // TranslationTexts it returns feed that condition.
            var rcdText = fields[definedObject.PossitionIndexes.d + 3];
            TranslationTexts texts = WriteRcdParams(rcdText, singleTest.Measurement);

            var parameterText = fields[definedObject.PossitionIndexes.d + 2];
            // If any of the three tests succeeds, the raw column is looked up with id 239; only
            // when all three fail is id 15 used.
            if (parameterText.Contains(ResourceTextDecoder.DecodeText("", 59390))
                || texts.OriginalText.Equals(ResourceTextDecoder.DecodeText("", 58989))
                || texts.UnitText.Contains(ResourceTextDecoder.DecodeText("", 58989)))
            {
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(239, parameterText, true, true, false));
            }
            else
            {
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(15, parameterText, false, true, true));
            }

            var limitText = fields[definedObject.PossitionIndexes.d + 4];
            AddLimitToMeasurement(singleTest.Measurement, FindLimit(6, limitText, false, true, true));

            var firstResult = fields[definedObject.PossitionIndexes.d + 5];
            AddResultToMeasurement(singleTest.Measurement, FindResult(114, firstResult, false, true, true));

            var secondResult = fields[definedObject.PossitionIndexes.d + 6];
            AddResultToMeasurement(singleTest.Measurement, FindResult(115, secondResult, false, true, true));

            // Column d+7 is always indexed, so a row must reach d+7 even when this result is
            // skipped.
            var optionalResult = fields[definedObject.PossitionIndexes.d + 7];
            if (!optionalResult.StartsWith(ResourceTextDecoder.DecodeText("", 62835)))
            {
                AddResultToMeasurement(singleTest.Measurement, FindResult(318, optionalResult, false, true, true));
            }
        }

        /// <summary>
        /// This is the only method here that reads index and flags, and only by passing them to
        /// ManageParameter. Everything after that call follows ApplyConditionalFields, except for
        /// the trimming and ten extra result columns.
        /// </summary>
        internal void ApplyTrimmedColumns(TranslatorDefinedObject definedObject, int? uniqueId, IciTest test, string[] fields, int index, long flags, List<MeasurementTranslateError> errors)
        {
            // Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
            // outside the int range. It runs before any other step, so such a row adds nothing to
            // the measurement.
            var parameterId = Convert.ToInt32(fields[2]);
            ManageParameter(parameterId, index, flags, (IciSingleTest)test);

            var singleTest = (IciSingleTest)test;

            var rcdText = fields[definedObject.PossitionIndexes.d + 3];
            TranslationTexts texts = WriteRcdParams(rcdText, singleTest.Measurement);

            // Uses the same rule as ApplyConditionalFields, with ids 239 and 15, but the decoded
            // texts it tests are different.
            var parameterText = fields[definedObject.PossitionIndexes.d + 2];
            if (parameterText.Contains(ResourceTextDecoder.DecodeText("", 61124))
                || texts.OriginalText.Equals(ResourceTextDecoder.DecodeText("", 59156))
                || texts.UnitText.Contains(ResourceTextDecoder.DecodeText("", 59156)))
            {
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(239, parameterText, true, true, false));
            }
            else
            {
                AddParameterToMeasurement(singleTest.Measurement, FindParameter(15, parameterText, false, true, true));
            }

            // Calling TrimEnd then TrimStart strips whitespace at both ends, just as Trim would.
            var limitText = fields[definedObject.PossitionIndexes.d + 4].TrimEnd().TrimStart();
            AddLimitToMeasurement(singleTest.Measurement, FindLimit(6, limitText, false, true, true));

            // column and resultId advance together, so column always equals resultId minus 111.
            // This reads ten columns, d+5 to d+14, as ids 116 to 125; for example, resultId 120
            // reads column d+9.
            for (int column = 5, resultId = 116; resultId <= 125; column++, resultId++)
            {
                var columnText = fields[definedObject.PossitionIndexes.d + column];
                AddResultToMeasurement(singleTest.Measurement, FindResult(resultId, columnText, false, true, true));
            }

            // Id 114 is the id that ApplyConditionalFields uses for its first result, though here
            // it comes from column d+15.
            var trailingResult = fields[definedObject.PossitionIndexes.d + 15].TrimEnd().TrimStart();
            AddResultToMeasurement(singleTest.Measurement, FindResult(114, trailingResult, false, true, true));

            // The guard tests the absolute field count, at least 20, while the columns read are
            // relative to d. With d = 2 they are fields[18] and fields[19], the last two of a
            // 20-field row.
            if (fields.Length > 19)
            {
                var firstExtra = fields[definedObject.PossitionIndexes.d + 16].TrimEnd().TrimStart();
                AddResultToMeasurement(singleTest.Measurement, FindResult(373, firstExtra, false, true, true));

                var secondExtra = fields[definedObject.PossitionIndexes.d + 17].TrimEnd().TrimStart();
                AddResultToMeasurement(singleTest.Measurement, FindResult(374, secondExtra, false, true, true));
            }
        }
    }
}
