/*
 * Translates a split text message into an ICI test by matching the message's function and
 * subfunction numbers against a table of definitions. Each definition carries a callback that
 * reads fixed offsets of the message and adds parameters, limits and results to the test's
 * measurement, or child inspections to a predefined inspection. TranslateTest fills the shared
 * static table through AddClass on first use, picks the matching definition and hands the message
 * to its TranslateFromString. Measurement values go through CreateParameter, CreateResult or
 * CreateLimit, which call Translated to skip empty values, replace encoded text, optionally map
 * the text through a registry entry and append a unit from a display info list; a null from that
 * chain drops the value.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.MI3309.Translator;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;

#endregion

/// <summary>
/// Holds no instance state; every member is static and shared by all callers.
/// </summary>
internal class MeasurementTranslator
{
    #region privates

    /// <summary>
    /// Definition table searched by TranslateTest; it starts empty and only AddClass appends to it,
    /// so an empty list signals that the table has not been built yet. Each entry is selected by
    /// its FunctionIds and SubFunctionIds lists.
    /// </summary>
    private static readonly List<TranslatorDefinedObject> functionCallbackToTranslate =
        new List<TranslatorDefinedObject>();

    #endregion

    #region publics

    /// <summary>
    /// Builds every definition in one pass and appends it to functionCallbackToTranslate. It must
    /// run only once, because a second run would duplicate each entry and stop the Count == 1 check
    /// in TranslateTest from matching. Each constructor call passes a function id list, a
    /// subfunction id list, a number and a decoded name. TranslateTest tells the two 4/0 entries
    /// apart by DataDisplayFunctionId 159 and 160, the numbers passed third. In the callbacks,
    /// offsets are added to definition.PossitionIndexes.d.
    /// </summary>
    private static void AddClass()
    {
        // Function 1, subfunction 0: four results, ids 1 to 4, read from consecutive offsets d+4
        // to d+7, each with a unit appended and no registry lookup.
        Mi3309TranslatorDefinedObject translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 1 },
            new List<int> { 0 },
            72,
            ResourceTextDecoder.DecodeText("", 63193));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 59716));
            // The cast assumes the test handed to this callback is an IciSingleTest; any other
            // type throws InvalidCastException. The same holds for every measurement callback
            // below.
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            AddResultIfNotNull(im, CreateResult(1, msg[definition.PossitionIndexes.d + 4], false, true, true));
            AddResultIfNotNull(im, CreateResult(2, msg[definition.PossitionIndexes.d + 5], false, true, true));
            AddResultIfNotNull(im, CreateResult(3, msg[definition.PossitionIndexes.d + 6], false, true, true));
            AddResultIfNotNull(im, CreateResult(4, msg[definition.PossitionIndexes.d + 7], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 5, subfunction 0. This entry and the 5/1 entry differ only in the limit id (46
        // against 48) and the first result id (139 against 236).
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 5 },
            new List<int> { 0 },
            118,
            ResourceTextDecoder.DecodeText("", 60670));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 61969));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            // The header is read at absolute index 2, not at an offset from d. It is mapped
            // through the registry entry for parameter 161 (unitDesc true) and stored without a
            // unit.
            string header = msg[2];
            AddParameterIfNotNull(im, CreateParameter(161, header, true, true, false));
            // Offsets d+2 to d+6 hold, in order, a parameter, a limit, a second parameter and two
            // results; result 10 comes last in both function-5 entries.
            string firstParameter = msg[definition.PossitionIndexes.d + 2];
            AddParameterIfNotNull(im, CreateParameter(4, firstParameter, false, true, true));
            string limit = msg[definition.PossitionIndexes.d + 3];
            AddLimitIfNotNull(im, CreateLimit(46, limit, false, true, true));
            string secondParameter = msg[definition.PossitionIndexes.d + 4];
            AddParameterIfNotNull(im, CreateParameter(69, secondParameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(139, msg[definition.PossitionIndexes.d + 5], false, true, true));
            AddResultIfNotNull(im, CreateResult(10, msg[definition.PossitionIndexes.d + 6], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Same layout as the 5/0 entry, so subfunction 1 changes only how two fields are labelled,
        // not where they are read.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 5 },
            new List<int> { 1 },
            118,
            ResourceTextDecoder.DecodeText("", 63646));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 59366));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string header = msg[2];
            AddParameterIfNotNull(im, CreateParameter(161, header, true, true, false));
            string firstParameter = msg[definition.PossitionIndexes.d + 2];
            AddParameterIfNotNull(im, CreateParameter(4, firstParameter, false, true, true));
            string limit = msg[definition.PossitionIndexes.d + 3];
            AddLimitIfNotNull(im, CreateLimit(48, limit, false, true, true));
            string secondParameter = msg[definition.PossitionIndexes.d + 4];
            AddParameterIfNotNull(im, CreateParameter(69, secondParameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(236, msg[definition.PossitionIndexes.d + 5], false, true, true));
            AddResultIfNotNull(im, CreateResult(10, msg[definition.PossitionIndexes.d + 6], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // The function-9 entries (subfunctions 5 and 6) share one layout. The header at index 2
        // becomes parameter 162, then a parameter, a limit and a parameter come from d+2 to d+4,
        // and a single result comes from d+6; offset d+5 is not read.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 9 },
            new List<int> { 5 },
            119,
            ResourceTextDecoder.DecodeText("", 60342));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 58483));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string header = msg[2];
            AddParameterIfNotNull(im, CreateParameter(162, header, true, true, false));
            string firstParameter = msg[definition.PossitionIndexes.d + 2];
            AddParameterIfNotNull(im, CreateParameter(73, firstParameter, false, true, true));
            string limit = msg[definition.PossitionIndexes.d + 3];
            AddLimitIfNotNull(im, CreateLimit(49, limit, false, true, true));
            string secondParameter = msg[definition.PossitionIndexes.d + 4];
            AddParameterIfNotNull(im, CreateParameter(69, secondParameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(148, msg[definition.PossitionIndexes.d + 6], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Differs from the 9/5 entry only in limit id 53 and result id 237.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 9 },
            new List<int> { 6 },
            119,
            ResourceTextDecoder.DecodeText("", 62320));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 62002));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string header = msg[2];
            AddParameterIfNotNull(im, CreateParameter(162, header, true, true, false));
            string firstParameter = msg[definition.PossitionIndexes.d + 2];
            AddParameterIfNotNull(im, CreateParameter(73, firstParameter, false, true, true));
            string limit = msg[definition.PossitionIndexes.d + 3];
            AddLimitIfNotNull(im, CreateLimit(53, limit, false, true, true));
            string secondParameter = msg[definition.PossitionIndexes.d + 4];
            AddParameterIfNotNull(im, CreateParameter(69, secondParameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(237, msg[definition.PossitionIndexes.d + 6], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 10, subfunction 0: no header; parameter 66, limit 43, parameter 69 and result
        // 135 come from d+2 to d+5.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 10 },
            new List<int> { 0 },
            80,
            ResourceTextDecoder.DecodeText("", 60398));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 59816));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string firstParameter = msg[definition.PossitionIndexes.d + 2];
            AddParameterIfNotNull(im, CreateParameter(66, firstParameter, false, true, true));
            string limit = msg[definition.PossitionIndexes.d + 3];
            AddLimitIfNotNull(im, CreateLimit(43, limit, false, true, true));
            string secondParameter = msg[definition.PossitionIndexes.d + 4];
            AddParameterIfNotNull(im, CreateParameter(69, secondParameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(135, msg[definition.PossitionIndexes.d + 5], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 11: both values use the registry lookup (unitDesc true) and are stored without
        // units. The text at d+1 and d+2 is therefore replaced by the matching attribute text of
        // the registry entry for ids 251 and 151.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 11 },
            new List<int> { 0 },
            147,
            ResourceTextDecoder.DecodeText("", 63395));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 61363));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string parameter = msg[definition.PossitionIndexes.d + 1];
            AddParameterIfNotNull(im, CreateParameter(251, parameter, true, true, false));
            AddResultIfNotNull(im, CreateResult(151, msg[definition.PossitionIndexes.d + 2], true, true, false));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 12: one status text sets the status of four new child inspections, ids 30 to
        // 33.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 12 },
            new List<int> { 0 },
            29,
            ResourceTextDecoder.DecodeText("", 63220));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 62617));

            // The status is read at d plus PossitionIndexes.c and converted once, so all children
            // share the same GeneralStatus.
            string statusText = msg[definition.PossitionIndexes.d + definition.PossitionIndexes.c];
            GeneralStatus status = Mi3309TranslatorDefinedObject.GetGeneralStatusFromDictionary(statusText);
            // Unlike the measurement callbacks, this one needs the test to be an
            // IciPredefinedInspection. TranslateTest passes ToggleState.Enabled only for functions
            // 12 and 13, the two entries built this way.
            IciPredefinedInspection rootInspection = (IciPredefinedInspection)test;

            // Children are appended to the existing list, not replacing it, so running this
            // callback twice on one test adds them twice.
            rootInspection.Children.Add(new IciPredefinedInspection
            {
                InspectionId = 30,
                Status = status
            });
            rootInspection.Children.Add(new IciPredefinedInspection
            {
                InspectionId = 31,
                Status = status
            });
            rootInspection.Children.Add(new IciPredefinedInspection
            {
                InspectionId = 32,
                Status = status
            });
            rootInspection.Children.Add(new IciPredefinedInspection
            {
                InspectionId = 33,
                Status = status
            });
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 13 follows the same pattern with three children, ids 35 to 37.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 13 },
            new List<int> { 0 },
            34,
            ResourceTextDecoder.DecodeText("", 63525));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 63425));

            string statusText = msg[definition.PossitionIndexes.d + definition.PossitionIndexes.c];
            GeneralStatus status = Mi3309TranslatorDefinedObject.GetGeneralStatusFromDictionary(statusText);
            IciPredefinedInspection rootInspection = (IciPredefinedInspection)test;

            rootInspection.Children.Add(new IciPredefinedInspection
            {
                InspectionId = 35,
                Status = status
            });
            rootInspection.Children.Add(new IciPredefinedInspection
            {
                InspectionId = 36,
                Status = status
            });
            rootInspection.Children.Add(new IciPredefinedInspection
            {
                InspectionId = 37,
                Status = status
            });
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Functions 15 and 16 share one layout: a limit at d+2, parameter 69 at d+3 and two
        // results at d+4 and d+5, the second always id 79. Only the limit and first result ids
        // differ (55/149 against 57/150).
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 15 },
            new List<int> { 0 },
            85,
            ResourceTextDecoder.DecodeText("", 60988));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 58042));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string limit = msg[definition.PossitionIndexes.d + 2];
            AddLimitIfNotNull(im, CreateLimit(55, limit, false, true, true));
            string parameter = msg[definition.PossitionIndexes.d + 3];
            AddParameterIfNotNull(im, CreateParameter(69, parameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(149, msg[definition.PossitionIndexes.d + 4], false, true, true));
            AddResultIfNotNull(im, CreateResult(79, msg[definition.PossitionIndexes.d + 5], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 16 },
            new List<int> { 0 },
            87,
            ResourceTextDecoder.DecodeText("", 62429));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 58051));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string limit = msg[definition.PossitionIndexes.d + 2];
            AddLimitIfNotNull(im, CreateLimit(57, limit, false, true, true));
            string parameter = msg[definition.PossitionIndexes.d + 3];
            AddParameterIfNotNull(im, CreateParameter(69, parameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(150, msg[definition.PossitionIndexes.d + 4], false, true, true));
            AddResultIfNotNull(im, CreateResult(79, msg[definition.PossitionIndexes.d + 5], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // The two function-4/0 entries have identical callbacks and the same decoded name.
        // TranslateTest therefore cannot pick between them by ids alone and instead compares
        // message index 5 with two decoded texts to choose 160 or 159.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 4 },
            new List<int> { 0 },
            159,
            ResourceTextDecoder.DecodeText("", 62627));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 63083));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            // The field at d+4 is stored twice, as parameters 21 and 157, both through the
            // registry lookup and without units. AddMultipleMeasurement reads this same field
            // again as its measure location, and reads d+6 as its measure type.
            string firstParameter = msg[definition.PossitionIndexes.d + 4];
            AddParameterIfNotNull(im, CreateParameter(21, firstParameter, true, true, false));
            AddParameterIfNotNull(im, CreateParameter(157, firstParameter, true, true, false));
            string secondParameter = msg[definition.PossitionIndexes.d + 5];
            AddParameterIfNotNull(im, CreateParameter(75, secondParameter, false, true, true));
            string thirdParameter = msg[definition.PossitionIndexes.d + 6];
            AddParameterIfNotNull(im, CreateParameter(76, thirdParameter, false, true, true));
            // Results come from AddMultipleMeasurement rather than from fixed offsets, because
            // their number and ids depend on the fields read above.
            AddMultipleMeasurement(definition, msg, im, translateAlarms);
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Only the number 160 and the debug text differ from the previous entry.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 4 },
            new List<int> { 0 },
            160,
            ResourceTextDecoder.DecodeText("", 62627));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 62887));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string firstParameter = msg[definition.PossitionIndexes.d + 4];
            AddParameterIfNotNull(im, CreateParameter(21, firstParameter, true, true, false));
            AddParameterIfNotNull(im, CreateParameter(157, firstParameter, true, true, false));
            string secondParameter = msg[definition.PossitionIndexes.d + 5];
            AddParameterIfNotNull(im, CreateParameter(75, secondParameter, false, true, true));
            string thirdParameter = msg[definition.PossitionIndexes.d + 6];
            AddParameterIfNotNull(im, CreateParameter(76, thirdParameter, false, true, true));
            AddMultipleMeasurement(definition, msg, im, translateAlarms);
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 17: parameter 69 at d+2, then results 79 and 159 at d+3 and d+4.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 17 },
            new List<int> { 0 },
            88,
            ResourceTextDecoder.DecodeText("", 59923));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 58728));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string parameter = msg[definition.PossitionIndexes.d + 2];
            AddParameterIfNotNull(im, CreateParameter(69, parameter, false, true, true));
            AddResultIfNotNull(im, CreateResult(79, msg[definition.PossitionIndexes.d + 3], false, true, true));
            AddResultIfNotNull(im, CreateResult(159, msg[definition.PossitionIndexes.d + 4], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 8 reports a MeasurementNotCompatible alarm and adds nothing when the whole
        // message has eight or fewer fields.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 8 },
            new List<int> { 0 },
            150,
            ResourceTextDecoder.DecodeText("", 58017));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            if (msg.Length <= 8)
            {
                translateAlarms.Add(new MeasurementTranslateError(ErrorType.MeasurementNotCompatible,
                                                                  ResourceTextDecoder.DecodeText("", 59459)));
            }
            else
            {
                Debug.WriteLine(ResourceTextDecoder.DecodeText("", 59834));
                IciMeasurement im = ((IciSingleTest)test).Measurement;

                string limit = msg[definition.PossitionIndexes.d + 2];
                AddLimitIfNotNull(im, CreateLimit(42, limit, false, true, true));
                string parameter = msg[definition.PossitionIndexes.d + 3];
                AddParameterIfNotNull(im, CreateParameter(69, parameter, false, true, true));
                // The kind at d+5 chooses which result id the value at d+4 is stored under: 153,
                // 149 or 154 for the three decoded texts. Any other kind adds no result, yet the
                // kind itself is still added below as parameter 225.
                string resultKind = msg[definition.PossitionIndexes.d + 5];
                string resultValue = msg[definition.PossitionIndexes.d + 4];

                if (resultKind == ResourceTextDecoder.DecodeText("", 59279))
                    AddResultIfNotNull(im, CreateResult(153, resultValue, false, true, true));
                else if (resultKind == ResourceTextDecoder.DecodeText("", 63398))
                    AddResultIfNotNull(im, CreateResult(149, resultValue, false, true, true));
                else if (resultKind == ResourceTextDecoder.DecodeText("", 61962))
                    AddResultIfNotNull(im, CreateResult(154, resultValue, false, true, true));

                string kindParameter = msg[definition.PossitionIndexes.d + 5];
                AddParameterIfNotNull(im, CreateParameter(225, kindParameter, true, true, false));
            }
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);

        // Function 19: limit 124, then result 385 at d+3 stored through the registry lookup
        // without a unit, and results 115, 1, 2 and 3 from d+4 to d+7.
        translatorDefinedObject = new Mi3309TranslatorDefinedObject(
            new List<int> { 19 },
            new List<int> { 0 },
            184,
            ResourceTextDecoder.DecodeText("", 58017));
        translatorDefinedObject.TranslateFunction = (definition, index, test, msg, function, sourceMessageId, translateAlarms) =>
        {
            Debug.WriteLine(ResourceTextDecoder.DecodeText("", 60426));
            IciMeasurement im = ((IciSingleTest)test).Measurement;

            string limit = msg[definition.PossitionIndexes.d + 2];
            AddLimitIfNotNull(im, CreateLimit(124, limit, false, true, true));
            AddResultIfNotNull(im, CreateResult(385, msg[definition.PossitionIndexes.d + 3], true, true, false));
            AddResultIfNotNull(im, CreateResult(115, msg[definition.PossitionIndexes.d + 4], false, true, true));
            AddResultIfNotNull(im, CreateResult(1, msg[definition.PossitionIndexes.d + 5], false, true, true));
            AddResultIfNotNull(im, CreateResult(2, msg[definition.PossitionIndexes.d + 6], false, true, true));
            AddResultIfNotNull(im, CreateResult(3, msg[definition.PossitionIndexes.d + 7], false, true, true));
        };
        functionCallbackToTranslate.Add(translatorDefinedObject);
    }

    /// <summary>
    /// Adds the results of a function-4 measurement from the comma-separated list at d+7. The
    /// location field at d+4 decides how many values are used and which ids they get. Either of two
    /// locations uses one value, a third location uses two, and a fourth uses each value in order.
    /// Any other location adds no result. All results are stored with withUnits false, so no unit
    /// is appended.
    /// </summary>
    private static void AddMultipleMeasurement(TranslatorDefinedObject definition, string[] splittedMsg,
                                               IciMeasurement measurement,
                                               List<MeasurementTranslateError> translateAlarms)

    {
        string resultMeasureLocation = splittedMsg[definition.PossitionIndexes.d + 4];
        string measureType = splittedMsg[definition.PossitionIndexes.d + 6];
        // Maps a key, built from the location or a fixed prefix joined with the measure type, to a
        // result id held as text and parsed with int.Parse. A key not in the table makes the
        // indexer throw KeyNotFoundException.
        Dictionary<string, string> resultIdByKey = new Dictionary<string, string>
        {
            {
                ResourceTextDecoder.DecodeText("", 57580),
                ResourceTextDecoder.DecodeText("", 59474)
            },
            {
                ResourceTextDecoder.DecodeText("", 59087),
                ResourceTextDecoder.DecodeText("", 58870)
            },
            {
                ResourceTextDecoder.DecodeText("", 59399),
                ResourceTextDecoder.DecodeText("", 58544)
            },
            {
                ResourceTextDecoder.DecodeText("", 62341),
                ResourceTextDecoder.DecodeText("", 62570)
            },
            {
                ResourceTextDecoder.DecodeText("", 60365),
                ResourceTextDecoder.DecodeText("", 58928)
            },
            {
                ResourceTextDecoder.DecodeText("", 58404),
                ResourceTextDecoder.DecodeText("", 58293)
            }
        };
        // Ids for the list-wise case, taken by position. They are the same six ids as the
        // dictionary values but in a different order. The value list must not have more than six
        // entries, or resultIds[i] runs past the end.
        string[] resultIds = new[]
        {
            ResourceTextDecoder.DecodeText("", 59474),
            ResourceTextDecoder.DecodeText("", 62570),
            ResourceTextDecoder.DecodeText("", 58870),
            ResourceTextDecoder.DecodeText("", 58928),
            ResourceTextDecoder.DecodeText("", 58544),
            ResourceTextDecoder.DecodeText("", 58293)
        };
        // Split on commas always yields at least one element, so values[0] exists even for an
        // empty field. values[1] exists only if the field holds a comma.
        string[] values = splittedMsg[definition.PossitionIndexes.d + 7].Split(',');

        if (resultMeasureLocation.Equals(ResourceTextDecoder.DecodeText("", 59066)) ||
            resultMeasureLocation.Equals(ResourceTextDecoder.DecodeText("", 62696)))
        {
            // The key joins the location, a decoded separator and the measure type, so the same
            // location gives a different result id for each measure type.
            AddResultIfNotNull(measurement,
                               CreateResult(int.Parse(resultIdByKey[resultMeasureLocation + ResourceTextDecoder.DecodeText("", 62925) + measureType]),
                                            values[0], false, true, false));
            return;
        }

        if (resultMeasureLocation.Equals(ResourceTextDecoder.DecodeText("", 63344)))
        {
            // Two results come from the first two list values, each keyed by a fixed decoded
            // prefix joined with the measure type.
            AddResultIfNotNull(measurement,
                               CreateResult(int.Parse(resultIdByKey[ResourceTextDecoder.DecodeText("", 60259) + measureType]),
                                            values[0], false, true, false));
            AddResultIfNotNull(measurement,
                               CreateResult(int.Parse(resultIdByKey[ResourceTextDecoder.DecodeText("", 57783) + measureType]),
                                            values[1], false, true, false));
            return;
        }

        // Locations matching none of the four texts return here and leave the measurement without
        // results from the list.
        if (!resultMeasureLocation.Equals(ResourceTextDecoder.DecodeText("", 59726)))
            return;

        for (int i = 0; i < values.Length; i++)
        {
            AddResultIfNotNull(measurement, CreateResult(int.Parse(resultIds[i]), values[i], false, true, false));
        }
    }

    /// <summary>
    /// The three Add helpers drop a null silently. This is how a null from Translated (an empty or
    /// unmapped value) becomes an omitted field instead of an error.
    /// </summary>
    private static void AddParameterIfNotNull(IciMeasurement im, IciBaseParameterWithGeneralValue parameter)
    {
        if (parameter == null) return;
        im.Parameters.Add(parameter);
    }

    private static void AddResultIfNotNull(IciMeasurement im, IciMeasurementResult parameter)
    {
        if (parameter == null) return;
        im.Results.Add(parameter);
    }

    private static void AddLimitIfNotNull(IciMeasurement im, IciMeasurementLimit parameter)
    {
        if (parameter == null) return;
        im.Limits.Add(parameter);
    }

    /// <summary>
    /// Translates the value with ProcessingStage.Validating, which in Translated takes the unit
    /// from MeasurementParameterInfoList, and stores the result trimmed. The defaults mean the
    /// registry lookup is off, the empty check is on and a unit is appended. Exceptions are written
    /// to the console and rethrown unchanged.
    /// </summary>
    private static IciBaseParameterWithGeneralValue CreateParameter(int id, string value, bool unitDesc = false,
                                                                    bool rounding = true, bool withUnits = true)

    {
        try
        {
            string dataValueWithUnit = Translated(id, value, ProcessingStage.Validating, unitDesc, rounding, withUnits);
            if (dataValueWithUnit == null)
                return null;
            return new IciBaseParameterWithGeneralValue(id, dataValueWithUnit.Trim())
            {
                BoolDefines =
                {
                    IsValueWithUnit = withUnits
                }
            };
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Uses ProcessingStage.Initial, so the unit comes from MeasurementResultInfoList; the stored
    /// text is trimmed.
    /// </summary>
    private static IciMeasurementResult CreateResult(int id, string value, bool unitDesc = false, bool rounding = true,
                                                     bool withUnits = true)

    {
        // Pauses only when a debugger is attached and the value is null or empty. Without a
        // debugger, execution continues into Translated as usual.
        if (string.IsNullOrEmpty(value) && Debugger.IsAttached)
            Debugger.Break();

        string dataValueWithUnit = Translated(id, value, ProcessingStage.Initial, unitDesc, rounding, withUnits);
        if (dataValueWithUnit == null)
            return null;

        return new IciMeasurementResult(id, dataValueWithUnit.Trim())
        {
            BoolDefines =
            {
                IsValueWithUnit = withUnits
            }
        };
    }

    /// <summary>
    /// Uses ProcessingStage.Loading, so the unit comes from MeasurementResultLimitInfoList. Unlike
    /// the other two Create methods, the text is stored without Trim.
    /// </summary>
    private static IciMeasurementLimit CreateLimit(int id, string value, bool unitDesc = false, bool rounding = true,
                                                   bool withUnits = true)

    {
        string dataValueWithUnit = Translated(id, value, ProcessingStage.Loading, unitDesc, rounding, withUnits);
        if (dataValueWithUnit == null)
            return null;

        return new IciMeasurementLimit(id, dataValueWithUnit)
        {
            BoolDefines =
            {
                IsValueWithUnit = withUnits
            }
        };
    }

    /// <summary>
    /// Passes the text to TranslatingRulesCheck.ReplaceEncodedValues and returns its result.
    /// </summary>
    private static string ReplaceEncodedValues(string str)
    {
        string newStr = str;

        newStr = TranslatingRulesCheck.ReplaceEncodedValues(str);
        return newStr;
    }

    /// <summary>
    /// Runs its steps in a fixed order: the empty check (only when rounding is true), encoded-value
    /// replacement, the optional registry mapping (unitDesc) and finally unit appending
    /// (withUnits). A null at any step means the caller skips the value. For example,
    /// CreateParameter(161, header, true, true, false) maps the trimmed header through the entry
    /// for stage Validating and id 161, then returns the mapped text without a unit.
    /// </summary>
    private static string Translated(int id, string value, ProcessingStage acording, bool unitDesc = false,
                                     bool rounding = true, bool withUnits = true)
    {
        string toReturn = value;

        // With rounding false the empty check is skipped, so an empty value continues to be
        // processed.
        if (rounding && TranslatingRulesCheck.CanBeSkipedOnEmpty(toReturn))
            return null;

        toReturn = ReplaceEncodedValues(toReturn);

        if (unitDesc)
        {
            // The trim happens before the lookup so surrounding spaces do not change which
            // attribute is selected.
            toReturn = toReturn.TrimStart().TrimEnd();

            if (!TranslatingRulesCheck.IsEmpty(toReturn))
            {
                // The entry is found by the same stage and id that choose the unit list below. An
                // empty or null mapped text ends translation with null.
                CacheEntry entry = EntryRegistry.Find(acording, id);
                toReturn = entry.Attributes[toReturn];
                if (string.IsNullOrEmpty(toReturn))
                    return null;
            }
        }

        if (!withUnits)
            return toReturn;

        IUnitInfo unit;
        // Each stage reads a different display info list by id. First throws
        // InvalidOperationException when the id is missing, so every id passed with withUnits true
        // must exist in the list for its stage. The unit's coded value is appended unless it
        // equals one decoded text, and the combined string then goes through
        // ValueAndUnitHandler.GetDataValueWithUnit.
        switch (acording)
        {
            case ProcessingStage.Validating:
                unit = DataDisplayInfos.MeasurementParameterInfoList.First(t => t.Id == id).Unit;
                if (unit.CodedValue != ResourceTextDecoder.DecodeText("", 57548))
                    toReturn += unit.CodedValue;
                toReturn = ValueAndUnitHandler.GetDataValueWithUnit(toReturn);
                break;
            case ProcessingStage.Loading:
                unit = DataDisplayInfos.MeasurementResultLimitInfoList.First(t => t.Id == id).Unit;
                if (unit.CodedValue != ResourceTextDecoder.DecodeText("", 57548))
                    toReturn += unit.CodedValue;
                toReturn = ValueAndUnitHandler.GetDataValueWithUnit(toReturn);
                break;
            case ProcessingStage.Initial:
                unit = DataDisplayInfos.MeasurementResultInfoList.First(t => t.Id == id).Unit;
                if (unit.CodedValue != ResourceTextDecoder.DecodeText("", 57548))
                    toReturn += unit.CodedValue;
                toReturn = ValueAndUnitHandler.GetDataValueWithUnit(toReturn);
                break;
        }

        return toReturn;
    }

    /// <summary>
    /// Builds the definition table on the first call, then reads the function and subfunction from
    /// message indexes 1 and 2 with int.Parse, which throws on non-numeric text. A single match is
    /// translated directly, and the 4/0 pair is resolved by index 5. Every other case, including no
    /// match, throws an Exception whose message is formatted with both numbers.
    /// </summary>
    public static IciTest TranslateTest(string[] _msgSplitted, int function, long sourceMessageId,
                                        List<MeasurementTranslateError> translateAlarms)
    {
        // The table is filled on first use only, relying on Any() staying false until AddClass has
        // run.
        if (!functionCallbackToTranslate.Any())
            AddClass();

        int dataFunction = int.Parse(_msgSplitted[1]);
        int dataFunctionSubid = int.Parse(_msgSplitted[2]);
        ToggleState acording = ToggleState.Disabled;

        // ToggleState.Enabled is passed only for functions 12 and 13, the definitions whose
        // callbacks add child inspections; all others get Disabled.
        if (dataFunction == 12 || dataFunction == 13)
        {
            acording = ToggleState.Enabled;
        }

        // An entry matches when both its id lists contain the parsed values, so one definition may
        // cover several functions or subfunctions.
        List<TranslatorDefinedObject> aux =
                functionCallbackToTranslate.Where(item => item.FunctionIds.Contains(dataFunction) &&
                                                          item.SubFunctionIds.Contains(dataFunctionSubid))
                                           .ToList();

        // One match is the normal case; among the definitions built in AddClass, only function 4
        // with subfunction 0 yields two.
        if (aux.Count == 1)
        {
            return aux[0]
                .TranslateFromString(_msgSplitted, null, function, sourceMessageId, translateAlarms, acording);
        }

        // For 4/0 both definitions match, and message index 5 selects 160 or 159. Single throws
        // unless exactly one candidate has that number. A text at index 5 matching neither value
        // falls through to the exception below.
        if (dataFunction == 4 && dataFunctionSubid == 0)
        {
            if (_msgSplitted[5].Equals(ResourceTextDecoder.DecodeText("", 59455)))
                return aux.Single(item => item.DataDisplayFunctionId == 160)
                          .TranslateFromString(_msgSplitted, null, function, sourceMessageId, translateAlarms,
                                               acording);

            if (_msgSplitted[5].Equals(ResourceTextDecoder.DecodeText("", 60040)))
                return aux.Single(item => item.DataDisplayFunctionId == 159)
                          .TranslateFromString(_msgSplitted, null, function, sourceMessageId, translateAlarms,
                                               acording);
        }

        // Reached when no definition matched, more than one matched outside 4/0, or the 4/0 choice
        // found no text. The decoded format text receives the function and subfunction numbers.
        throw new Exception(string.Format(ResourceTextDecoder.DecodeText("", 59879), dataFunction, dataFunctionSubid));
    }

    #endregion
}
