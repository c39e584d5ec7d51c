using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;

internal partial class Mi3108MeasurementTranslator
{
    private sealed partial class RowTranslator
    {
        /// <summary>
        /// Adds the results of a single test row. The mode column decides which columns are read.
        /// </summary>
        /// <param name="definedObject">Translator defined object holding the column positions</param>
        /// <param name="formatVersion">Format version of the row</param>
        /// <param name="test">Test receiving the results</param>
        /// <param name="columns">Columns of the row</param>
        /// <param name="rowIndex">Index of the row</param>
        /// <param name="rowOffset">Offset of the row</param>
        /// <param name="errors">List of translation errors</param>
        internal void AddSingleTestMeasurements(TranslatorDefinedObject definedObject, int? formatVersion, IciTest test,
            string[] columns, int rowIndex, long rowOffset, List<MeasurementTranslateError> errors)
        {
            var start = definedObject.PossitionIndexes.d;

            void AddResult(int resultId, string value) =>
                AddResultToMeasurement(((IciSingleTest)test).Measurement, FindResult(resultId, value, false, true, true));

            void AddBasicResults()
            {
                AddResult(50, columns[start + 3]);
                AddResult(53, columns[start + 4]);
                AddResult(51, columns[start + 5]);
                AddResult(54, columns[start + 6]);
                AddResult(52, columns[start + 7]);
                AddResult(55, columns[start + 8]);
                AddResult(56, columns[start + 9].TrimEnd('%'));
            }

            var mode = columns[start + 2];
            if (mode == ResourceTextDecoder.DecodeText("", 62336))
            {
                AddBasicResults();
            }
            else if (mode == ResourceTextDecoder.DecodeText("", 59133))
            {
                AddResult(52, columns[start + 7]);
                AddResult(55, columns[start + 8]);
                AddResult(56, columns[start + 9].TrimEnd('%'));
            }
            else if (mode == ResourceTextDecoder.DecodeText("", 59147))
            {
                AddBasicResults();
                AddResult(256, columns[start + 10]);
                AddResult(257, columns[start + 11]);
                AddResult(258, columns[start + 12]);
                AddResult(255, columns[start + 13]);
                AddResult(555, columns[start + 14]);
                AddResult(556, columns[start + 15]);
                AddResult(557, columns[start + 16]);
                AddResult(561, columns[start + 17]);
                AddResult(558, columns[start + 18]);
                AddResult(559, columns[start + 19]);
                AddResult(560, columns[start + 20]);
                AddResult(562, columns[start + 21]);
                AddResult(563, columns[start + 22]);
                AddResult(564, columns[start + 23]);
                AddResult(565, columns[start + 24]);
                AddResult(566, columns[start + 25]);
                AddResult(567, columns[start + 26]);
                AddResult(568, columns[start + 27]);
                AddResult(569, columns[start + 28]);
            }
        }

        /// <summary>
        /// Adds the status and limit type parameters and the coded results of a row.
        /// </summary>
        /// <param name="definedObject">Translator defined object holding the column positions</param>
        /// <param name="formatVersion">Format version of the row</param>
        /// <param name="test">Test receiving the results</param>
        /// <param name="columns">Columns of the row</param>
        /// <param name="rowIndex">Index of the row</param>
        /// <param name="rowOffset">Offset of the row</param>
        /// <param name="errors">List of translation errors</param>
        internal void AddCodedMeasurements(TranslatorDefinedObject definedObject, int? formatVersion, IciTest test,
            string[] columns, int rowIndex, long rowOffset, List<MeasurementTranslateError> errors)
        {
            var start = definedObject.PossitionIndexes.d;
            var measurement = ((IciSingleTest)test).Measurement;

            var status = columns[start + 2];
            AddParameterToMeasurement(measurement, FindParameter(46, MapStatusCode(status), false, true, false));

            var limitType = columns[start + 3];
            AddParameterToMeasurement(measurement, FindParameter(54, MapLimitType(limitType), false, true, false));

            var value = columns[start + 4];
            AddResultToMeasurement(measurement, FindResult(67, value, false, true, true));

            var flaggedValue = columns[start + 5];
            AddResultByFlag(measurement, status, flaggedValue);
        }

        /// <summary>
        /// Adds the results, the measurement and result records and the graphs of an indexed row.
        /// </summary>
        /// <param name="definedObject">Translator defined object holding the column positions</param>
        /// <param name="formatVersion">Format version of the row</param>
        /// <param name="test">Test receiving the results</param>
        /// <param name="columns">Columns of the row</param>
        /// <param name="rowIndex">Index of the row</param>
        /// <param name="rowOffset">Offset of the row</param>
        /// <param name="errors">List of translation errors</param>
        internal void AddIndexedMeasurements(TranslatorDefinedObject definedObject, int? formatVersion, IciTest test,
            string[] columns, int rowIndex, long rowOffset, List<MeasurementTranslateError> errors)
        {
            var start = definedObject.PossitionIndexes.d;
            var measurement = ((IciSingleTest)test).Measurement;

            AddResultToMeasurement(measurement, FindResult(533, columns[start + 2], false, true, true));
            AddResultToMeasurement(measurement, FindResult(73, columns[start + 3], false, true, true));
            AddResultToMeasurement(measurement, FindResult(534, columns[start + 4], false, true, true));
            AddResultToMeasurement(measurement, FindResult(74, columns[start + 5], false, true, true));
            AddResultToMeasurement(measurement, FindResult(549, columns[start + 6], false, true, true));
            AddResultToMeasurement(measurement, FindResult(75, columns[start + 7], false, true, true));
            AddResultToMeasurement(measurement, FindResult(550, columns[start + 8], false, true, true));
            AddResultToMeasurement(measurement, FindResult(76, columns[start + 9], false, true, true));
            AddResultToMeasurement(measurement, FindResult(551, columns[start + 10], false, true, true));
            AddResultToMeasurement(measurement, FindResult(77, columns[start + 11], false, true, true));

            var flag = columns[start + 12];
            var limitType = columns[start + 13];
            AddParameterToMeasurement(measurement, FindParameter(54, MapLimitType(limitType), false, true, false));
            AddResultToMeasurement(measurement, FindResult(67, columns[start + 14], false, true, true));

            var flaggedValue = columns[start + 15];
            AddResultByFlag(measurement, flag, flaggedValue);

            ParseMeasurementRecord(measurement, columns, start + 16);

            var resultCount = ParseResultRecord(measurement, columns, start + 28, formatVersion.GetValueOrDefault());

            var graphCount = int.Parse(columns[start + 28 + resultCount]);
            Mi3108MeasurementTranslator.BuildGraphs(measurement, columns, start + 28 + resultCount + 1, graphCount);

            if (formatVersion >= 3)
            {
                AddHeaderResults(measurement, columns, start + 28 + resultCount + 1 + 6 * graphCount);
            }
        }

        internal bool IsParameterId32(IciBaseParameter parameter) => parameter.ParameterId == 32;

        internal bool IsGenericValueId37(IciBaseParameterWithGenericValue.GenericValue value) => value.Id == 37;

        internal bool IsGenericValueId36(IciBaseParameterWithGenericValue.GenericValue value) => value.Id == 36;

        internal bool IsGenericValueId35(IciBaseParameterWithGenericValue.GenericValue value) => value.Id == 35;

        internal bool IsGenericValueId34(IciBaseParameterWithGenericValue.GenericValue value) => value.Id == 34;

        internal bool IsParameterId49(IciBaseParameter parameter) => parameter.ParameterId == 49;

        internal bool IsParameterId50(IciBaseParameter parameter) => parameter.ParameterId == 50;

        internal bool IsResultEntity(TranslatedEntity entity) => entity.EntityType == TranslatingEntityType.Result;
    }
}
