/*
 * Parses one split text row per method into the Measurement of a target cast to IciSingleTest,
 * reading columns at fixed offsets from tdo.PossitionIndexes.d. Each column's text goes through
 * FindResult, FindLimit or FindParameter with a numeric id, and the Add…ToMeasurement helpers
 * attach the outcome. Some columns are adjusted first: trailing percent signs are trimmed, or the
 * text is passed through MapLimitType. The status and summary rows then hand later column ranges
 * to ParseMeasurementRecord, ParseResultRecord and AddHeaderResults. Graph rows build point
 * streams from a count column followed by that many value columns. A bad column index or a
 * non-numeric count throws from the indexing or parsing call here, and nothing is written to
 * errors.
 */
using System;
using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;

internal partial class Mi3108MeasurementTranslator
{
    private sealed partial class RowTranslator
    {
        /// <summary>
        /// Reads column d+2 as a result and column d+3 as a limit. As in every method here, casting
        /// target to IciSingleTest throws InvalidCastException for any other IciTest type, and a
        /// null target fails when Measurement is read.
        /// </summary>
        internal void ParseSpeedRow( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            var resultValue = splitValues[tdo.PossitionIndexes.d + 2];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 47, resultValue, false, true, true ) );
            var limitValue = splitValues[tdo.PossitionIndexes.d + 3];
            AddLimitToMeasurement( ( (IciSingleTest)target ).Measurement, FindLimit( 10, limitValue, false, true, true ) );
        }

        /// <summary>
        /// Six consecutive columns, d+2 through d+7, each become one result, with ids 78 to 82 and
        /// then 85 in column order.
        /// </summary>
        internal void ParseTemperatureRow( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            var value2 = splitValues[tdo.PossitionIndexes.d + 2];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 78, value2, false, true, true ) );
            var value3 = splitValues[tdo.PossitionIndexes.d + 3];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 79, value3, false, true, true ) );
            var value4 = splitValues[tdo.PossitionIndexes.d + 4];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 80, value4, false, true, true ) );
            var value5 = splitValues[tdo.PossitionIndexes.d + 5];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 81, value5, false, true, true ) );
            var value6 = splitValues[tdo.PossitionIndexes.d + 6];
            // TrimEnd removes every trailing '%', so "45%" and "45%%" both become "45". The other
            // columns are passed unchanged.
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 82, value6.TrimEnd( '%' ), false, true, true ) );
            var value7 = splitValues[tdo.PossitionIndexes.d + 7];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 85, value7, false, true, true ) );
        }

        /// <summary>
        /// Two result columns at d+2 and d+3 are followed by a point count at d+4, and the graph
        /// data starts right after the count at d+5.
        /// </summary>
        internal void ParseVoltageRow( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            var value2 = splitValues[tdo.PossitionIndexes.d + 2];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 30, value2, false, true, true ) );
            var value3 = splitValues[tdo.PossitionIndexes.d + 3];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 47, value3, false, true, true ) );
            var countValue = splitValues[tdo.PossitionIndexes.d + 4];
            // int.Parse throws FormatException on non-numeric text and ArgumentNullException on
            // null. By then the two results above are already attached, so the measurement is left
            // partly filled.
            var pointCount = int.Parse( countValue );
            AddDataGraphs( ( (IciSingleTest)target ).Measurement, splitValues, tdo.PossitionIndexes.d + 5, pointCount );
        }

        /// <summary>
        /// Four consecutive columns, d+2 through d+5, each become one result in order.
        /// </summary>
        internal void ParseCurrentRow( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            var value2 = splitValues[tdo.PossitionIndexes.d + 2];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 78, value2, false, true, true ) );
            var value3 = splitValues[tdo.PossitionIndexes.d + 3];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 95, value3, false, true, true ) );
            var value4 = splitValues[tdo.PossitionIndexes.d + 4];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 96, value4, false, true, true ) );
            var value5 = splitValues[tdo.PossitionIndexes.d + 5];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 599, value5, false, true, true ) );
        }

        /// <summary>
        /// After two results at d+2 and d+3, the count at d+4 sizes two equal-length point streams
        /// that sit back to back, each in its own graph (GraphId 0 and 15).
        /// </summary>
        internal void BuildGraphs( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            var value2 = splitValues[tdo.PossitionIndexes.d + 2];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 82, value2.TrimEnd( '%' ), false, true, true ) );
            var value3 = splitValues[tdo.PossitionIndexes.d + 3];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 85, value3, false, true, true ) );
            // Kept as a string and converted by Convert.ToInt32 in each loop test. A null count
            // converts to 0 and produces empty graphs, while non-numeric text throws
            // FormatException.
            var pointCount = splitValues[tdo.PossitionIndexes.d + 4];

            var graph = new IciMeasurementGraph() { GraphId = 0 };
            graph.Streams.Add(
                new IciMeasurementGraphStream()
                {
                    StreamId = 88,
                    Axes =
                    {
                        new IciMeasurementGraphStreamAxis() { AxisId = 0 },
                        new IciMeasurementGraphStreamAxis() { AxisId = 1 }
                    }
                }
            );
            // index is an offset added to d; the first stream's values start at d+5, right after
            // the count column.
            var index = 5;
            var pointNumber = 1;
            // With a count of "3", index runs 5, 6, 7, so columns d+5..d+7 become points 1..3.
            while ( index < 5 + Convert.ToInt32( pointCount ) )
            {
                // Each point pairs its 1-based sequence number, as text, with the raw column text.
                var point = new IciMeasurementGraphStreamPoint() { Components = { pointNumber.ToString(), splitValues[tdo.PossitionIndexes.d + index] } };
                graph.Streams[0].Points.Add( point );
                pointNumber++;
                index++;
            }
            ( (IciSingleTest)target ).Measurement.Graphs.Add( graph );

            var secondGraph = new IciMeasurementGraph() { GraphId = 15 };
            secondGraph.Streams.Add(
                new IciMeasurementGraphStream()
                {
                    StreamId = 89,
                    Axes =
                    {
                        new IciMeasurementGraphStreamAxis() { AxisId = 0 },
                        new IciMeasurementGraphStreamAxis() { AxisId = 1 }
                    }
                }
            );
            // The second stream continues from where the first loop stopped. With a count of "3"
            // it reads d+8..d+10.
            var secondStart = index;
            // Numbering restarts so points in both graphs are labelled from 1.
            pointNumber = 1;
            while ( index < secondStart + Convert.ToInt32( pointCount ) )
            {
                var point = new IciMeasurementGraphStreamPoint() { Components = { pointNumber.ToString(), splitValues[tdo.PossitionIndexes.d + index] } };
                secondGraph.Streams[0].Points.Add( point );
                pointNumber++;
                index++;
            }
            ( (IciSingleTest)target ).Measurement.Graphs.Add( secondGraph );
        }

        /// <summary>
        /// Reads a parameter, one limit and four results. The limit text is read first but attached
        /// last, after all the results.
        /// </summary>
        internal void ParseRangeRow( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            // This column is read at absolute index 2, not relative to PossitionIndexes.d like the
            // other reads.
            var parameterValue = splitValues[2];
            AddParameterToMeasurement( ( (IciSingleTest)target ).Measurement, FindParameter( 160, parameterValue, true, true, false ) );
            var limitValue = splitValues[tdo.PossitionIndexes.d + 2];
            var column = 3;
            // resultId takes the values 266, 267 and 268 while column takes 3, 4 and 5, so
            // d+3..d+5 map one-to-one to those ids.
            for ( var resultId = 266; resultId < 269; resultId++ )
            {
                var resultValue = splitValues[tdo.PossitionIndexes.d + column];
                AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( resultId, resultValue, false, true, true ) );
                column++;
            }
            var value6 = splitValues[tdo.PossitionIndexes.d + 6];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 253, value6, false, true, true ) );
            AddLimitToMeasurement( ( (IciSingleTest)target ).Measurement, FindLimit( 123, limitValue, false, true, true ) );
        }

        /// <summary>
        /// Columns d+2 through d+11 are results, with trailing '%' removed at d+9 and d+11. The
        /// columns after these carry a flag, a limit type and two record blocks.
        /// </summary>
        internal void ParseStatusRow( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            var value2 = splitValues[tdo.PossitionIndexes.d + 2];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 57, value2, false, true, true ) );
            var value3 = splitValues[tdo.PossitionIndexes.d + 3];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 58, value3, false, true, true ) );
            var value4 = splitValues[tdo.PossitionIndexes.d + 4];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 59, value4, false, true, true ) );
            var value5 = splitValues[tdo.PossitionIndexes.d + 5];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 535, value5, false, true, true ) );
            var value6 = splitValues[tdo.PossitionIndexes.d + 6];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 536, value6, false, true, true ) );
            var value7 = splitValues[tdo.PossitionIndexes.d + 7];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 537, value7, false, true, true ) );
            var value8 = splitValues[tdo.PossitionIndexes.d + 8];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 65, value8, false, true, true ) );
            var value9 = splitValues[tdo.PossitionIndexes.d + 9].TrimEnd( '%' );
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 195, value9, false, true, true ) );
            var value10 = splitValues[tdo.PossitionIndexes.d + 10];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 66, value10, false, true, true ) );
            var value11 = splitValues[tdo.PossitionIndexes.d + 11].TrimEnd( '%' );
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 196, value11, false, true, true ) );
            // The flag name at d+12 is held until the flag value at d+15 is read, and then both go
            // to AddResultByFlag together.
            var flagName = splitValues[tdo.PossitionIndexes.d + 12];
            var limitType = splitValues[tdo.PossitionIndexes.d + 13];
            // The raw limit type text is converted by MapLimitType before FindParameter sees it.
            AddParameterToMeasurement( ( (IciSingleTest)target ).Measurement, FindParameter( 54, MapLimitType( limitType ), false, true, false ) );
            var value14 = splitValues[tdo.PossitionIndexes.d + 14];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 67, value14, false, true, true ) );
            var flagValue = splitValues[tdo.PossitionIndexes.d + 15];
            AddResultByFlag( ( (IciSingleTest)target ).Measurement, flagName, flagValue );
            // The measurement record starts at d+16 and the result record at d+28, 12 columns
            // later.
            ParseMeasurementRecord( ( (IciSingleTest)target ).Measurement, splitValues, tdo.PossitionIndexes.d + 16 );
            // GetValueOrDefault passes 0 when measurementUid is null. The returned value is reused
            // below to locate the header columns.
            var resultCount = ParseResultRecord( ( (IciSingleTest)target ).Measurement, splitValues, tdo.PossitionIndexes.d + 28, measurementUid.GetValueOrDefault() );
            // A lifted comparison with a null measurementUid is false, so header results are added
            // only for a non-null value of 3 or more.
            if ( measurementUid >= 3 )
            {
                // Header columns start right after the result record. For example, a return of 4
                // places them at d+32.
                AddHeaderResults( ( (IciSingleTest)target ).Measurement, splitValues, tdo.PossitionIndexes.d + 28 + resultCount );
            }
        }

        /// <summary>
        /// Uses the same tail layout as ParseStatusRow, shifted six columns earlier: the flag name
        /// is at d+6, the limit type at d+7 and the flag value at d+9.
        /// </summary>
        internal void ParseSummaryRow( TranslatorDefinedObject tdo, int? measurementUid, IciTest target, string[] splitValues, int firstCompIndex, long relativeTime, List<MeasurementTranslateError> errors )
        {
            var value2 = splitValues[tdo.PossitionIndexes.d + 2];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 533, value2, false, true, true ) );
            var value3 = splitValues[tdo.PossitionIndexes.d + 3];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 534, value3, false, true, true ) );
            var value4 = splitValues[tdo.PossitionIndexes.d + 4];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 73, value4, false, true, true ) );
            var value5 = splitValues[tdo.PossitionIndexes.d + 5];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 74, value5, false, true, true ) );
            var flagName = splitValues[tdo.PossitionIndexes.d + 6];
            var limitType = splitValues[tdo.PossitionIndexes.d + 7];
            AddParameterToMeasurement( ( (IciSingleTest)target ).Measurement, FindParameter( 54, MapLimitType( limitType ), false, true, false ) );
            var value8 = splitValues[tdo.PossitionIndexes.d + 8];
            AddResultToMeasurement( ( (IciSingleTest)target ).Measurement, FindResult( 67, value8, false, true, true ) );
            var flagValue = splitValues[tdo.PossitionIndexes.d + 9];
            AddResultByFlag( ( (IciSingleTest)target ).Measurement, flagName, flagValue );
            // The measurement record starts at d+10 and the result record at d+22, again 12
            // columns apart.
            ParseMeasurementRecord( ( (IciSingleTest)target ).Measurement, splitValues, tdo.PossitionIndexes.d + 10 );
            var resultCount = ParseResultRecord( ( (IciSingleTest)target ).Measurement, splitValues, tdo.PossitionIndexes.d + 22, measurementUid.GetValueOrDefault() );
            // As in ParseStatusRow, a null or smaller measurementUid skips the header results, and
            // the headers start at d+22 plus the returned count.
            if ( measurementUid >= 3 )
            {
                AddHeaderResults( ( (IciSingleTest)target ).Measurement, splitValues, tdo.PossitionIndexes.d + 22 + resultCount );
            }
        }
    }
}
