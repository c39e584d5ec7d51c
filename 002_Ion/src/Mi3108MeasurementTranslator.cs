/*
 * Builds a fixed table of translator definitions and hands it out through a read-only property.
 * The first read of DefinedObjects finds the static list empty and fills it by calling
 * RegisterDefinedObjects. That method creates twenty-nine Mi3102TranslatorDefinedObject entries,
 * gives each a translate function taken from RowTranslator.Instance, and appends them in source
 * order. Later reads return the same list, so reading the property is what triggers registration
 * and callers need no separate setup call.
 */
using System.Collections.Generic;

using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Shared;

/// <summary>
/// Holds the translator definitions for the instrument's data records.
/// </summary>
internal partial class Mi3108MeasurementTranslator
{
    /// <summary>
    /// The registered translator definitions (registered on first use); the MI3102 translator shares them.
    /// </summary>
    internal static IReadOnlyList<TranslatorDefinedObject> DefinedObjects
    {
        // Returns the static list object itself, typed as IReadOnlyList, so every caller sees the
        // one list that registration fills.
        get
        {
            // An empty list is the only sign that registration has not yet run. Nothing in this
            // class removes entries once they are added, so registration runs at most once through
            // this getter.
            if (translatorDefinedObjects.Count == 0)
            {
                // Calling RegisterDefinedObjects on a list that already has entries would append a
                // second copy of every definition. That is why it is reached only behind the empty
                // check.
                RegisterDefinedObjects();
            }
            return translatorDefinedObjects;
        }
    }

    /// <summary>
    /// Registers every translator definition, each with its translate function,
    /// in the translator's list of defined objects.
    /// </summary>
    private static void RegisterDefinedObjects ()
    {
        // One local is reused for every entry. Each block assigns a fresh object to it before
        // setting anything, so no setting carries over from the previous entry.
        Mi3102TranslatorDefinedObject translatorDefinedObject;

        // Each constructor call takes a one-element list, a second list of integers, a single
        // integer and a label. No two entries in the table use the same single integer; for
        // example, 2 here and 17 in the next entry appear nowhere else.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {1}, new List<int> {0, 1, 2}, 2, "Steering Column Switch Press STATES");
        // The method group is bound to whatever RowTranslator.Instance returns at this moment. The
        // delegate keeps that instance even if the property later returns a different one.
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.AddPrimaryMeasurements;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // This entry and the next share the first-list value 2 and differ in their second lists,
        // {0, 10–15} against {1, 16–21}, which do not overlap.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {2}, new List<int> {0, 10, 11, 12, 13, 14, 15}, 17, "Tuner Switch Press STATES (Bar A)");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.AddSecondaryMeasurements;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {2}, new List<int> {1, 16, 17, 18, 19, 20, 21}, 18, "Tuner Switch Press STATES (Bar B)");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.AddTertiaryMeasurements;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // Value 6 appears here and again below. The second lists {0} and {1, ..., 8} are disjoint,
        // which is the same pattern seen for every repeated first-list value in the table.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {6}, new List<int> {0}, 9, "Star Point Voltage TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplyMeasurementFields;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {9}, new List<int> {0, 1}, 58, "Clutch Press TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplyMeasurementValues;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {6}, new List<int> {1, 2, 3, 4, 5, 6, 7, 8}, 7, "Semiverteiler (Switch) TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplyMeasurementFlags;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {7}, new List<int> {0}, 20, "Control Knob TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplyMeasurementRanges;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {7}, new List<int> {2}, 22, "Steering Column Switch U+ TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplyMeasurementLimits;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {7}, new List<int> {3}, 23, "Steering Column Switch U- TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplySuffixedValues;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // Four consecutive entries use value 4. Their second lists start with 4, 3, 2 and 1 and
        // each then add a run of three, such as 10–12 here and 19–21 next, with no number used
        // twice in the group.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {4}, new List<int> {4, 10, 11, 12}, 11, "Tuner Bar TABLE/SEL (Bar A)");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplyConditionalFields;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {4}, new List<int> {3, 19, 20, 21}, 14, "Gear Shift Switch TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ApplyTrimmedColumns;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {4}, new List<int> {2, 16, 17, 18}, 13, "Scroll Wheel TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.TranslateLimitRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {4}, new List<int> {1, 13, 14, 15}, 12, "Hand Brake/Apply LED TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.TranslateRangeRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // Value 3 is shared by three entries whose second lists, {1, 10, 11, 12}, {2, 13, 14, 15}
        // and {3}, again do not overlap.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {3}, new List<int> {1, 10, 11, 12}, 15, "Local Interconnect Changeover TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.TranslateUnitRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {3}, new List<int> {2, 13, 14, 15}, 16, "K/L-Line Changeover TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.TranslateFlagRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {3}, new List<int> {3}, 65, "Analog Output TABLE/SEL");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.TranslateStatusRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // The longest second list, fifteen numbers, goes with value 5. The following entry covers
        // 5, 6, 7 and 18, exactly the numbers this list skips between 0 and 18.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {5}, new List<int> {0, 1, 2, 3, 4, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17}, 4, "Local Adapter DIAGNOSTIC PING");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.TranslateHeaderRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {5}, new List<int> {5, 6, 7, 18}, 256, "Mainpoint Management");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.TranslateResultRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // Value 8, like value 9 above, appears in a single entry, so its second list is not shared
        // with any other.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {8}, new List<int> {4}, 91, "Local Adapter Flash-Data PING");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ParseSpeedRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // Four entries share value 11, with one-number second lists 1, 6, 2 and 3, which are not
        // in ascending order. The list keeps the order of these Add calls, so reordering the
        // blocks changes the index at which each entry appears in DefinedObjects.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {11}, new List<int> {1}, 32, "Pulldown Resistor Enable");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ParseTemperatureRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {11}, new List<int> {6}, 34, "Voltage Supply LIN Wakeup Activation");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ParseVoltageRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {11}, new List<int> {2}, 36, "Voltage Supply LIN Sleep Activation");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ParseCurrentRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {11}, new List<int> {3}, 33, "Voltage Supply LIN Normal Activation");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.BuildGraphs;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // Value 10 appears once, here with second list {0, 1, 2}.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {10}, new List<int> {0, 1, 2}, 114, "External Tuner Bar LED Management");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ParseRangeRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // The last five entries share value 12 and take second lists {1} through {5} in sequence.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {12}, new List<int> {1}, 252, "Handbrake LED Management");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ParseStatusRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {12}, new List<int> {2}, 254, "Handbrake Apply LED Management");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.ParseSummaryRow;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {12}, new List<int> {3}, 268, "Handbrake Control LED Management");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.AddSingleTestMeasurements;
        translatorDefinedObjects.Add (translatorDefinedObject);

        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {12}, new List<int> {4}, 253, "Handbrake Limit Violation LED Management");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.AddCodedMeasurements;
        translatorDefinedObjects.Add (translatorDefinedObject);

        // This final Add brings the table to twenty-nine entries. A definition appended below it
        // would come last in DefinedObjects and needs its own translate function set before its
        // Add, like every entry above.
        translatorDefinedObject = new Mi3102TranslatorDefinedObject (new List<int> {12}, new List<int> {5}, 255, "Handbrake Reset LED Management");
        translatorDefinedObject.TranslateFunction = RowTranslator.Instance.AddIndexedMeasurements;
        translatorDefinedObjects.Add (translatorDefinedObject);
    }
}
