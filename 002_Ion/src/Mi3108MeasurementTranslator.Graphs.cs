/*
 * Turns a record held as a string array into measurement results and graphs, and supplies this
 * translator's record definitions and test dispatch. Values are read by position from an offset:
 * three header values become single results, while the graph builders read consecutive blocks of
 * equal length and pair the entries at the same index into two- or three-component points. Each
 * component comes from FindResult with a numeric result id. BuildGraphs also plots three tables
 * returned by ComputeCoefficientTables. TranslateTest hands the whole array to the one registered
 * defined object whose function ids match, and registers those objects on first use.
 */
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive;

internal partial class Mi3108MeasurementTranslator
{
    /// <summary>
    /// Reads the values at offset, offset+1 and offset+2 and adds them as results 594, 595 and 596,
    /// which are the same ids listed in the first segment of InitializeDefinitions. values must
    /// hold at least offset+3 entries, or indexing throws IndexOutOfRangeException. Unlike the
    /// graph builders, this passes the raw text without calling ResolveDefaultValue.
    /// </summary>
    private static void AddHeaderResults(Ion.Sdk.Ici.Data.Measurements.IciMeasurement measurement, System.String[] values, System.Int32 offset)
    {
        var firstValue = values[offset];
        AddResultToMeasurement(measurement, FindResult(594, firstValue, false, true, true));

        var secondValue = values[offset + 1];
        AddResultToMeasurement(measurement, FindResult(595, secondValue, false, true, true));

        var thirdValue = values[offset + 2];
        AddResultToMeasurement(measurement, FindResult(596, thirdValue, false, true, true));
    }

    /// <summary>
    /// Builds graphs 42 and 43, each with three streams. values holds six consecutive blocks of n
    /// entries starting at offset, where n is context.Index, and block k starts at offset + k*n.
    /// For n = 3 and offset = 10, block 0 is values[10..12], block 4 is values[22..24] and block 5
    /// ends at values[27], so values needs at least offset + 6n entries.
    /// </summary>
    private static void BuildGraphs(Ion.Sdk.Ici.Data.Measurements.IciMeasurement measurement, System.String[] values, System.Int32 offset, System.Int32 count)
    {
        var context = new GraphContext { Index = count, Measurement = measurement };
        // context is passed by ref, so every loop below runs to whatever Index the call leaves,
        // not necessarily to count. Each returned table must have at least that many entries.
        var (firstTable, secondTable, thirdTable) = ComputeCoefficientTables(ref context);

        var graph = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph { GraphId = 42 };
        var stream = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 135, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } };
        // Stream 135 plots block 0 as result 60 against block 1 as result 61, and each text goes
        // through ResolveDefaultValue before the lookup.
        for (System.Int32 i = 0; i < context.Index; i++)
        {
            var firstText = ResolveDefaultValue(values[i + offset]);
            var secondText = ResolveDefaultValue(values[i + offset + context.Index]);
            var first = FindResult(60, firstText, false, true, true);
            var second = FindResult(61, secondText, false, true, true);
            stream.Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { first.Value, second.Value } });
        }
        graph.Streams.Add(stream);

        stream = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 136, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } };
        // Stream 136 plots block 2 as result 57 against block 3 as result 58.
        for (System.Int32 i = 0; i < context.Index; i++)
        {
            var firstText = ResolveDefaultValue(values[i + offset + (2 * context.Index)]);
            var secondText = ResolveDefaultValue(values[i + offset + (3 * context.Index)]);
            var first = FindResult(57, firstText, false, true, true);
            var second = FindResult(58, secondText, false, true, true);
            stream.Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { first.Value, second.Value } });
        }
        graph.Streams.Add(stream);

        stream = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 139, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } };
        // Stream 139 plots the computed tables, with the second table as x (result 552) and the
        // first table as y (result 553). Table entries go to FindResult directly, without
        // ResolveDefaultValue.
        for (System.Int32 i = 0; i < context.Index; i++)
        {
            var first = FindResult(552, secondTable[i], false, true, true);
            var second = FindResult(553, firstTable[i], false, true, true);
            stream.Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { first.Value, second.Value } });
        }
        graph.Streams.Add(stream);
        // Graph 42 is added only after all three of its streams are filled. From here on, the
        // graph and stream variables are reassigned to new objects for graph 43.
        context.Measurement.Graphs.Add(graph);

        graph = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph { GraphId = 43 };
        stream = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 137, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } };
        // Stream 137 reuses block 0 as x with block 4 as result 62, so it shares its x values with
        // stream 135.
        for (System.Int32 i = 0; i < context.Index; i++)
        {
            var firstText = ResolveDefaultValue(values[i + offset]);
            var secondText = ResolveDefaultValue(values[i + offset + (4 * context.Index)]);
            var first = FindResult(60, firstText, false, true, true);
            var second = FindResult(62, secondText, false, true, true);
            stream.Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { first.Value, second.Value } });
        }
        graph.Streams.Add(stream);

        stream = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 138, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } };
        // Stream 138 reuses block 2 as x with block 5 as result 59, so it shares its x values with
        // stream 136.
        for (System.Int32 i = 0; i < context.Index; i++)
        {
            var firstText = ResolveDefaultValue(values[i + offset + (2 * context.Index)]);
            var secondText = ResolveDefaultValue(values[i + offset + (5 * context.Index)]);
            var first = FindResult(57, firstText, false, true, true);
            var second = FindResult(59, secondText, false, true, true);
            stream.Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { first.Value, second.Value } });
        }
        graph.Streams.Add(stream);

        stream = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 140, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } };
        // Stream 140 keeps the second table as x (result 552) and plots the third table as result
        // 554.
        for (System.Int32 i = 0; i < context.Index; i++)
        {
            var first = FindResult(552, secondTable[i], false, true, true);
            var second = FindResult(554, thirdTable[i], false, true, true);
            stream.Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { first.Value, second.Value } });
        }
        graph.Streams.Add(stream);
        context.Measurement.Graphs.Add(graph);
    }

    /// <summary>
    /// Builds graphs 38, 39 and 40 from two blocks of count values, the first at offset and the
    /// second at offset+count. Each index i yields a 1-based pin number, found as result 570 from
    /// the text of i+1, and that pin is the first component of every point. For count = 2 and
    /// offset = 5, pins "1" and "2" pair with values[5] and values[6] as result 571, and with
    /// values[7] and values[8] as result 572. The texts are not passed through ResolveDefaultValue.
    /// </summary>
    private static void AddDataGraphs(Ion.Sdk.Ici.Data.Measurements.IciMeasurement measurement, System.String[] values, System.Int32 offset, System.Int32 count)
    {
        var firstGraph = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph { GraphId = 38, Streams = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 141, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } } } };
        var secondGraph = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph { GraphId = 39, Streams = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 142, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 } } } } };
        // Graph 40's single stream has three axes to match its three-component points of pin,
        // first value and second value.
        var thirdGraph = new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraph { GraphId = 40, Streams = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStream { StreamId = 143, Axes = { new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 0 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 1 }, new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamAxis { AxisId = 2 } } } } };

        // A count of zero leaves all three graphs without points, but they are still added to the
        // measurement.
        for (System.Int32 i = 0; i < count; i++)
        {
            var firstText = values[i + offset];
            var secondText = values[i + offset + count];
            var pin = FindResult(570, (i + 1).ToString(), false, true, true);
            var first = FindResult(571, firstText, false, true, true);
            var second = FindResult(572, secondText, false, true, true);
            firstGraph.Streams[0].Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { pin.Value, first.Value } });
            secondGraph.Streams[0].Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { pin.Value, second.Value } });
            thirdGraph.Streams[0].Points.Add(new Ion.Sdk.Ici.Data.Measurements.IciMeasurementGraphStreamPoint { Components = { pin.Value, first.Value, second.Value } });
        }
        measurement.Graphs.Add(firstGraph);
        measurement.Graphs.Add(secondGraph);
        measurement.Graphs.Add(thirdGraph);
    }

    /// <summary>
    /// Forwards to the MI3102 translator's shared implementation and returns its TranslationTexts
    /// as given.
    /// </summary>
    private static TranslationTexts WriteRcdParams(System.String name, Ion.Sdk.Ici.Data.Measurements.IciMeasurement measurement)
    {
        return Ion.Sdk.Ici.Communication.Standard.MI3102.Translator.Mi3102TranslatorDefinedObjects.WriteRCDParams_131_17_238(name, measurement);
    }

    /// <summary>
    /// Forwards to the MI3102 defined objects, so parameter keys and indexes are handled by the
    /// same method the MI3102 translator uses.
    /// </summary>
    public static void ManageParameter(System.Int32 parameterKey, System.Int32 parameterIndex, System.Int64 timeStamp, Ion.Sdk.Ici.Data.Tests.IciSingleTest test)
    {
        Ion.Sdk.Ici.Communication.Standard.MI3102.Translator.Mi3102TranslatorDefinedObjects.ManageParameter_166_233(parameterKey, parameterIndex, timeStamp, test);
    }

    /// <summary>
    /// Adds one test group, with code 267 and number 0, to measurementRecords. Each call adds
    /// another group, because nothing here checks whether one is already present. The group starts
    /// with segment 254, which lists results (including the header results 594 to 596) and
    /// measurement parameters. Three segments numbered 256 follow, and each pairs two results with
    /// limit 1 and parameter 407.
    /// </summary>
    private static void InitializeDefinitions()
    {
        measurementRecords.Add(new TranslatedTestGroup()
        {
            GroupName = ResourceTextDecoder.DecodeText("", 60556),
            GroupCode = 267,
            GroupNumber = 0,
            Segments =
            {
                new TranslatedSegment()
                {
                    SegmentNumber = 254,
                    Items =
                    {
                        new TranslatedEntity(TranslatingEntityType.Result, 73),
                        new TranslatedEntity(TranslatingEntityType.Result, 74),
                        new TranslatedEntity(TranslatingEntityType.Result, 533),
                        new TranslatedEntity(TranslatingEntityType.Result, 534),
                        new TranslatedEntity(TranslatingEntityType.Result, 67),
                        new TranslatedEntity(TranslatingEntityType.Result, 68),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 32),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 33),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 38),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 34),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 35),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 37),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 36),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 39),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 40),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 41),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 42),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 43),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 44),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 46),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 45),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 49),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 50),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 455),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 456),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 457),
                        new TranslatedEntity(TranslatingEntityType.Result, 594),
                        new TranslatedEntity(TranslatingEntityType.Result, 595),
                        new TranslatedEntity(TranslatingEntityType.Result, 596),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 54),
                    },
                },
                new TranslatedSegment()
                {
                    SegmentNumber = 256,
                    Items =
                    {
                        new TranslatedEntity(TranslatingEntityType.Result, 132),
                        new TranslatedEntity(TranslatingEntityType.Result, 573),
                        new TranslatedEntity(TranslatingEntityType.Limit, 1),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 407),
                    },
                },
                new TranslatedSegment()
                {
                    SegmentNumber = 256,
                    Items =
                    {
                        new TranslatedEntity(TranslatingEntityType.Result, 133),
                        new TranslatedEntity(TranslatingEntityType.Result, 574),
                        new TranslatedEntity(TranslatingEntityType.Limit, 1),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 407),
                    },
                },
                new TranslatedSegment()
                {
                    SegmentNumber = 256,
                    Items =
                    {
                        new TranslatedEntity(TranslatingEntityType.Result, 597),
                        new TranslatedEntity(TranslatingEntityType.Result, 598),
                        new TranslatedEntity(TranslatingEntityType.Limit, 1),
                        new TranslatedEntity(TranslatingEntityType.MeasParameter, 407),
                    },
                },
            }
        });
    }

    /// <summary>
    /// Dispatches a raw parameter array to the single defined object whose function and
    /// sub-function ids match parameters[1] and parameters[2]. It passes all arguments through with
    /// ToggleState.Disabled and returns that object's IciTest. parameters must have at least three
    /// entries, and those two must parse as integers, or the indexer or int.Parse throws before any
    /// lookup.
    /// </summary>
    public static Ion.Sdk.Ici.Data.IciTest TranslateTest(System.String[] parameters, System.Nullable<System.Int32> testId, System.Int32 measurementId, System.Int64 timeStamp, List<MeasurementTranslateError> errors)
    {
        var filter = new FunctionFilter();

        // Registration is lazy: the first call that finds translatorDefinedObjects empty fills it,
        // and later calls reuse the filled list.
        if (!translatorDefinedObjects.Any())
        {
            RegisterDefinedObjects();
        }

        filter.FunctionId = int.Parse(parameters[1]);
        filter.SubFunctionId = int.Parse(parameters[2]);
        var matches = translatorDefinedObjects.Where(k => filter.MatchesFunctionIds(k)).ToList();

        // Only a unique match is translated; both zero matches and more than one match fall
        // through to the exception below.
        if (matches.Count == 1)
        {
            return matches[0].TranslateFromString(parameters, testId, measurementId, timeStamp, errors, ToggleState.Disabled);
        }

        // Debug.WriteLine calls are compiled only when DEBUG is defined, so release builds throw
        // without logging. The formatted message receives both the function id and the
        // sub-function id.
        Debug.WriteLine(string.Format(ResourceTextDecoder.DecodeText("", 61731), filter.FunctionId, filter.SubFunctionId));
        throw new System.Exception(ResourceTextDecoder.DecodeText("", 59890));
    }
}
