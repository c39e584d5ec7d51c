/*
 * Turns one split record, an array of column texts, into entries on a single test's measurement,
 * with one method per row kind. Each method casts the test to IciSingleTest, takes the test number
 * from column 2 and its other columns from offsets past obj.PossitionIndexes.Start, and passes
 * each text with a fixed number to FindParameter, FindLimit or FindResult, whose result goes to
 * the matching Add method. Limit and range rows first call ManageParameter and WriteRcdParams,
 * then branch on the texts WriteRcdParams returns. Unit, flag and status rows branch on bits of
 * recordCount, and the result row branches on the test number text.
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
        /// Translates a limit row: the looked-up record texts decide the parameters,
        /// followed by one limit and four results.
        /// </summary>
        internal void TranslateLimitRow(TranslatorDefinedObject obj, int? rawTestnumberOverride, IciTest test, string[] recString, int bin, long recordCount, List<MeasurementTranslateError> errors)
        {
            // Column 2 is read at a fixed index, not relative to Start. Convert.ToInt32 throws
            // FormatException on non-numeric text, so such a row stops before anything is added to
            // the measurement.
            int testNumber = Convert.ToInt32(recString[2]);
            // The cast throws InvalidCastException when the test is not an IciSingleTest. Every
            // Add call below writes to this object's Measurement.
            IciSingleTest streamTest = (IciSingleTest)test;
            // ManageParameter runs before any column text is added, and receives the parsed test
            // number, the bin and recordCount.
            ManageParameter(testNumber, bin, recordCount, streamTest);

            string rcdText = recString[obj.PossitionIndexes.Start + 3];
            // WriteRcdParams receives the measurement as well as the text. Its TranslatedText,
            // OriginalText and UnitText drive both branches below.
            TranslationTexts texts = WriteRcdParams(rcdText, streamTest.Measurement);

            // At most one of these two extra parameters is added. If TranslatedText matches
            // neither decoded text, the row gets no extra parameter here.
            if (texts.TranslatedText == ResourceTextDecoder.DecodeText("", 61898))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(21, ResourceTextDecoder.DecodeText("", 60375), false, true, false));
            else if (texts.TranslatedText == ResourceTextDecoder.DecodeText("", 61231))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(21, ResourceTextDecoder.DecodeText("", 61016), false, true, false));

            string parameterName = recString[obj.PossitionIndexes.Start + 2];
            // The three tests short-circuit left to right. Any one being true selects the call
            // with 239, true, true, false; otherwise 15, false, true, true is used. Either way
            // exactly one parameter is added for the name column.
            if (parameterName.Contains(ResourceTextDecoder.DecodeText("", 62195))
                || texts.OriginalText.Equals(ResourceTextDecoder.DecodeText("", 60426))
                || texts.UnitText.Contains(ResourceTextDecoder.DecodeText("", 60426)))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(239, parameterName, true, true, false));
            else
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(15, parameterName, false, true, true));

            // TrimEnd().TrimStart() strips whitespace on both sides, the same as Trim, before the
            // limit text is looked up.
            string limitText = recString[obj.PossitionIndexes.Start + 4].TrimEnd().TrimStart();
            AddLimitToMeasurement(streamTest.Measurement, FindLimit(6, limitText, false, true, true));

            string firstResult = recString[obj.PossitionIndexes.Start + 5].TrimEnd().TrimStart();
            AddResultToMeasurement(streamTest.Measurement, FindResult(31, firstResult, false, true, true));

            string secondResult = recString[obj.PossitionIndexes.Start + 6].TrimEnd().TrimStart();
            AddResultToMeasurement(streamTest.Measurement, FindResult(32, secondResult, false, true, true));

            // Whitespace is removed first so that a trailing 's' becomes the last character: "
            // 1.5s " ends up as "1.5". TrimEnd with 's' removes every trailing 's', not just one.
            string timeResult = recString[obj.PossitionIndexes.Start + 7].TrimEnd().TrimStart().TrimEnd(new char[] { 's' });
            AddResultToMeasurement(streamTest.Measurement, FindResult(29, timeResult, false, true, true));

            // The last column read is Start + 8. The row needs at least Start + 9 columns, or an
            // IndexOutOfRangeException is thrown partway, after earlier entries were already
            // added.
            string lastResult = recString[obj.PossitionIndexes.Start + 8].TrimEnd().TrimStart();
            AddResultToMeasurement(streamTest.Measurement, FindResult(114, lastResult, false, true, true));
        }

        /// <summary>
        /// Translates a range row: the looked-up record texts decide the parameters,
        /// followed by a further parameter, one limit and two results.
        /// </summary>
        internal void TranslateRangeRow(TranslatorDefinedObject obj, int? rawTestnumberOverride, IciTest test, string[] recString, int bin, long recordCount, List<MeasurementTranslateError> errors)
        {
            int testNumber = Convert.ToInt32(recString[2]);
            IciSingleTest streamTest = (IciSingleTest)test;
            // The test number is parsed and ManageParameter is called in the same order as in
            // TranslateLimitRow.
            ManageParameter(testNumber, bin, recordCount, streamTest);

            string rcdText = recString[obj.PossitionIndexes.Start + 3];
            TranslationTexts texts = WriteRcdParams(rcdText, streamTest.Measurement);

            // This branch works the same way as in the limit row, but it compares against
            // different decoded texts.
            if (texts.TranslatedText == ResourceTextDecoder.DecodeText("", 63489))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(21, ResourceTextDecoder.DecodeText("", 62686), false, true, false));
            else if (texts.TranslatedText == ResourceTextDecoder.DecodeText("", 61418))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(21, ResourceTextDecoder.DecodeText("", 60847), false, true, false));

            string parameterName = recString[obj.PossitionIndexes.Start + 2];
            if (parameterName.Contains(ResourceTextDecoder.DecodeText("", 59108))
                || texts.OriginalText.Equals(ResourceTextDecoder.DecodeText("", 60108))
                || texts.UnitText.Contains(ResourceTextDecoder.DecodeText("", 60108)))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(239, parameterName, true, true, false));
            else
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(15, parameterName, false, true, true));

            // Unlike the columns that follow, the range text is passed untrimmed. Its call uses
            // true as the second flag.
            string rangeText = recString[obj.PossitionIndexes.Start + 4];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(19, rangeText, true, true, true));

            // From here the columns sit one later than in the limit row because of the range
            // column. The limit is at Start + 5, and only two results follow, at Start + 6 and
            // Start + 7.
            string limitText = recString[obj.PossitionIndexes.Start + 5].TrimEnd().TrimStart();
            AddLimitToMeasurement(streamTest.Measurement, FindLimit(6, limitText, false, true, true));

            string firstResult = recString[obj.PossitionIndexes.Start + 6].TrimEnd().TrimStart();
            AddResultToMeasurement(streamTest.Measurement, FindResult(28, firstResult, false, true, true));

            string lastResult = recString[obj.PossitionIndexes.Start + 7].TrimEnd().TrimStart();
            AddResultToMeasurement(streamTest.Measurement, FindResult(114, lastResult, false, true, true));
        }

        /// <summary>
        /// Translates a unit row. The record flags select which limit definition is used.
        /// </summary>
        internal void TranslateUnitRow(TranslatorDefinedObject obj, int? rawTestnumberOverride, IciTest test, string[] recString, int bin, long recordCount, List<MeasurementTranslateError> errors)
        {
            // The test number stays a string. It is parsed only when the mask check below passes,
            // because && short-circuits.
            string testNumber = recString[2];
            IciSingleTest streamTest = (IciSingleTest)test;

            // (2048 & recordCount) == recordCount holds only when recordCount has no bit outside
            // 2048, which means 0 or 2048. For example, 2048 passes and 2049 fails. After a pass,
            // test numbers 10 and above add this parameter, while 0 to 9 skip it.
            if ((2048L & recordCount) == recordCount && !(Convert.ToInt32(testNumber) < 10))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(166, testNumber, true, true, false));

            string parameterName = recString[obj.PossitionIndexes.Start + 2];
            // Unlike limit and range rows, no ManageParameter or WriteRcdParams call happens here.
            // The name always goes to the same FindParameter number.
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(108, parameterName, true, true, true));

            string currentText = recString[obj.PossitionIndexes.Start + 3];
            // TrimEnd('A') drops every trailing 'A', so "0.25A" is looked up as "0.25". Whitespace
            // is not trimmed first.
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(28, currentText.TrimEnd(new char[] { 'A' }), false, true, true));

            string timeText = recString[obj.PossitionIndexes.Start + 4];
            // TrimEnd('s') drops every trailing 's', for example "2s" becomes "2". The text is not
            // otherwise trimmed.
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(29, timeText.TrimEnd(new char[] { 's' }), false, true, true));

            string limitText = recString[obj.PossitionIndexes.Start + 5];
            // 4060 has bits 4, 8, 16 and 64 through 2048 set, and 34 has bits 2 and 32. A
            // recordCount of 0 or 2048 takes the first branch. A value of 2, 32 or 34 takes the
            // second. A value of 1 or 3 matches neither, and no limit is added.
            if ((4060L & recordCount) == recordCount)
                AddLimitToMeasurement(streamTest.Measurement, FindLimit(13, limitText, false, true, true));
            else if ((34L & recordCount) == recordCount)
                AddLimitToMeasurement(streamTest.Measurement, FindLimit(14, limitText, false, true, true));

            // Both results come from Start + 6 and Start + 7 and are passed untrimmed.
            string firstResult = recString[obj.PossitionIndexes.Start + 6];
            AddResultToMeasurement(streamTest.Measurement, FindResult(205, firstResult, false, true, true));

            string lastResult = recString[obj.PossitionIndexes.Start + 7];
            AddResultToMeasurement(streamTest.Measurement, FindResult(34, lastResult, false, true, true));
        }

        /// <summary>
        /// Translates a flag row. Like the unit row, with an optional trailing parameter.
        /// </summary>
        internal void TranslateFlagRow(TranslatorDefinedObject obj, int? rawTestnumberOverride, IciTest test, string[] recString, int bin, long recordCount, List<MeasurementTranslateError> errors)
        {
            // Columns up to Start + 7 are read exactly as in TranslateUnitRow, including both
            // recordCount mask checks.
            string testNumber = recString[2];
            IciSingleTest streamTest = (IciSingleTest)test;

            if ((2048L & recordCount) == recordCount && !(Convert.ToInt32(testNumber) < 10))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(166, testNumber, true, true, false));

            string parameterName = recString[obj.PossitionIndexes.Start + 2];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(108, parameterName, true, true, true));

            string currentText = recString[obj.PossitionIndexes.Start + 3];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(28, currentText.TrimEnd(new char[] { 'A' }), false, true, true));

            string timeText = recString[obj.PossitionIndexes.Start + 4];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(29, timeText.TrimEnd(new char[] { 's' }), false, true, true));

            string limitText = recString[obj.PossitionIndexes.Start + 5];
            if ((4060L & recordCount) == recordCount)
                AddLimitToMeasurement(streamTest.Measurement, FindLimit(13, limitText, false, true, true));
            else if ((34L & recordCount) == recordCount)
                AddLimitToMeasurement(streamTest.Measurement, FindLimit(14, limitText, false, true, true));

            string firstResult = recString[obj.PossitionIndexes.Start + 6];
            AddResultToMeasurement(streamTest.Measurement, FindResult(205, firstResult, false, true, true));

            string lastResult = recString[obj.PossitionIndexes.Start + 7];
            AddResultToMeasurement(streamTest.Measurement, FindResult(34, lastResult, false, true, true));

            // the trailing parameter is only present on longer rows
            if (recString.Length > obj.PossitionIndexes.Start + 8 + 1)
            {
                // At least one column must follow Start + 8 for this to run. With Start 0, the row
                // needs 10 or more columns.
                string flagText = recString[obj.PossitionIndexes.Start + 8];
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(236, flagText, true, true, true));
            }
        }

        /// <summary>
        /// Translates a status row. The record flags select which limit definition is used.
        /// </summary>
        internal void TranslateStatusRow(TranslatorDefinedObject obj, int? rawTestnumberOverride, IciTest test, string[] recString, int bin, long recordCount, List<MeasurementTranslateError> errors)
        {
            // Reads and branches the same way as TranslateUnitRow. Unlike TranslateFlagRow, it
            // takes no trailing column.
            string testNumber = recString[2];
            IciSingleTest streamTest = (IciSingleTest)test;

            if ((2048L & recordCount) == recordCount && !(Convert.ToInt32(testNumber) < 10))
                AddParameterToMeasurement(streamTest.Measurement, FindParameter(166, testNumber, true, true, false));

            string parameterName = recString[obj.PossitionIndexes.Start + 2];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(108, parameterName, true, true, true));

            string currentText = recString[obj.PossitionIndexes.Start + 3];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(28, currentText.TrimEnd(new char[] { 'A' }), false, true, true));

            string timeText = recString[obj.PossitionIndexes.Start + 4];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(29, timeText.TrimEnd(new char[] { 's' }), false, true, true));

            string limitText = recString[obj.PossitionIndexes.Start + 5];
            // As in the unit row, a recordCount outside both masks leaves the measurement without
            // a limit.
            if ((4060L & recordCount) == recordCount)
                AddLimitToMeasurement(streamTest.Measurement, FindLimit(13, limitText, false, true, true));
            else if ((34L & recordCount) == recordCount)
                AddLimitToMeasurement(streamTest.Measurement, FindLimit(14, limitText, false, true, true));

            string firstResult = recString[obj.PossitionIndexes.Start + 6];
            AddResultToMeasurement(streamTest.Measurement, FindResult(205, firstResult, false, true, true));

            string lastResult = recString[obj.PossitionIndexes.Start + 7];
            AddResultToMeasurement(streamTest.Measurement, FindResult(34, lastResult, false, true, true));
        }

        /// <summary>
        /// Translates a header row: the test number and one parameter, one limit and two results.
        /// </summary>
        internal void TranslateHeaderRow(TranslatorDefinedObject obj, int? rawTestnumberOverride, IciTest test, string[] recString, int bin, long recordCount, List<MeasurementTranslateError> errors)
        {
            // No ManageParameter or WriteRcdParams call happens here, and no recordCount check is
            // made.
            IciSingleTest streamTest = (IciSingleTest)test;

            string testNumber = recString[2];
            // The column 2 text is added as a parameter without being parsed, so it is not
            // converted to a number in this method.
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(11, testNumber, true, true, false));

            string parameterName = recString[obj.PossitionIndexes.Start + 2];
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(4, parameterName, false, true, true));

            // Columns run consecutively from Start + 2 to Start + 5, so the row needs at least
            // Start + 6 columns.
            string limitText = recString[obj.PossitionIndexes.Start + 3];
            AddLimitToMeasurement(streamTest.Measurement, FindLimit(1, limitText, false, true, true));

            string firstResult = recString[obj.PossitionIndexes.Start + 4];
            AddResultToMeasurement(streamTest.Measurement, FindResult(9, firstResult, false, true, true));

            string lastResult = recString[obj.PossitionIndexes.Start + 5];
            AddResultToMeasurement(streamTest.Measurement, FindResult(10, lastResult, false, true, true));
        }

        /// <summary>
        /// Translates a result row. The test number selects which pair of result definitions is used.
        /// </summary>
        internal void TranslateResultRow(TranslatorDefinedObject obj, int? rawTestnumberOverride, IciTest test, string[] recString, int bin, long recordCount, List<MeasurementTranslateError> errors)
        {
            IciSingleTest streamTest = (IciSingleTest)test;

            // The test number is kept as text and only compared, never parsed.
            string testNumber = recString[2];

            string parameterName = recString[obj.PossitionIndexes.Start + 2];
            // The parameter and limit are added for every test number. Only the results depend on
            // the number.
            AddParameterToMeasurement(streamTest.Measurement, FindParameter(407, parameterName, false, true, true));

            string limitText = recString[obj.PossitionIndexes.Start + 3];
            AddLimitToMeasurement(streamTest.Measurement, FindLimit(1, limitText, false, true, true));

            string firstResult = recString[obj.PossitionIndexes.Start + 4];
            // Both result columns are read before the branch, so a row shorter than Start + 6
            // columns throws even when no results would be added.
            string secondResult = recString[obj.PossitionIndexes.Start + 5];

            // An exact string comparison against three decoded texts picks a pair of FindResult
            // numbers. A test number matching none of them adds no results.
            if (testNumber == ResourceTextDecoder.DecodeText("", 60605))
            {
                AddResultToMeasurement(streamTest.Measurement, FindResult(132, firstResult, false, true, true));
                AddResultToMeasurement(streamTest.Measurement, FindResult(573, secondResult, false, true, true));
            }
            else if (testNumber == ResourceTextDecoder.DecodeText("", 58411))
            {
                AddResultToMeasurement(streamTest.Measurement, FindResult(133, firstResult, false, true, true));
                AddResultToMeasurement(streamTest.Measurement, FindResult(574, secondResult, false, true, true));
            }
            else if (testNumber == ResourceTextDecoder.DecodeText("", 60355))
            {
                AddResultToMeasurement(streamTest.Measurement, FindResult(597, firstResult, false, true, true));
                AddResultToMeasurement(streamTest.Measurement, FindResult(598, secondResult, false, true, true));
            }
        }
    }
}
