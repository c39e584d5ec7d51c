/*
 * Builds three string tables (sample points, a computed value at each point, and their products)
 * from coefficients stored on a measurement's parameters. It also copies fields from a legacy
 * output row into an IciSingleTest measurement as parameters, results and limits.
 * ComputeCoefficientTables looks up its parameters through predicate delegates that RowTranslator
 * caches in static fields on first use, and parses them with ParseValueWithUnit. The three
 * Add*Measurements methods read fixed offsets from
 * TranslatorDefinedObject.PossitionIndexes.position. Which optional fields they add depends on the
 * flags bitmask and on decoded text values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;

internal partial class Mi3108MeasurementTranslator
{
    /// <summary>
    /// Returns parallel arrays of length context.Index, where element i of each array refers to the
    /// same sample point. When context.Index is 0 the arrays are empty and the loop does not run.
    /// </summary>
    private static (string[], string[], string[]) ComputeCoefficientTables(ref GraphContext context)
    {
        string[] idcq = new string[context.Index];
        string[] allCurrent = new string[context.Index];
        string[] products = new string[context.Index];

        // Each filter delegate is created from RowTranslator.Instance the first time it is needed
        // and reused afterwards through ??=. First throws if no parameter or value matches. A
        // parameter of another type makes the as cast null, so the next member access throws.
        IciBaseParameterWithGenericValue coefficients = context.Measurement.Parameters.First(RowTranslator.FirstParameterFilter ?? (RowTranslator.FirstParameterFilter = RowTranslator.Instance.IsParameterId32)) as IciBaseParameterWithGenericValue;
        double vj = ParseValueWithUnit(coefficients.Values.First(RowTranslator.FirstValueFilter ?? (RowTranslator.FirstValueFilter = RowTranslator.Instance.IsGenericValueId37)).Value);
        double tj = ParseValueWithUnit(coefficients.Values.First(RowTranslator.SecondValueFilter ?? (RowTranslator.SecondValueFilter = RowTranslator.Instance.IsGenericValueId36)).Value);
        double cj = ParseValueWithUnit(coefficients.Values.First(RowTranslator.ThirdValueFilter ?? (RowTranslator.ThirdValueFilter = RowTranslator.Instance.IsGenericValueId35)).Value);
        double phi = ParseValueWithUnit(coefficients.Values.First(RowTranslator.FourthValueFilter ?? (RowTranslator.FourthValueFilter = RowTranslator.Instance.IsGenericValueId34)).Value);
        // int.Parse uses the current culture and throws on text that is not an integer. i0 scales
        // the computed values and r0 scales the sample range.
        int i0 = int.Parse((context.Measurement.Parameters.First(RowTranslator.FirstIntParameterFilter ?? (RowTranslator.FirstIntParameterFilter = RowTranslator.Instance.IsParameterId49)) as IciBaseParameterWithGeneralValue).Value);
        int r0 = int.Parse((context.Measurement.Parameters.First(RowTranslator.SecondIntParameterFilter ?? (RowTranslator.SecondIntParameterFilter = RowTranslator.Instance.IsParameterId50)) as IciBaseParameterWithGeneralValue).Value);

        // n depends only on vj, tj, cj and phi. The logarithms need vj > cj and vj > 0, and tj
        // must differ from 2 * phi. Otherwise NaN or infinity flows into every table entry.
        double n = Math.Exp(((tj * Math.Log(vj - cj)) - (2 * phi * Math.Log(vj)) + ((tj * cj) / (vj - cj))) / (tj - (2 * phi)));
        double a = tj / Math.Log(vj / n);
        // s divides by cj, so cj = 0 gives an infinite or NaN slope term in every non-final value.
        double s = ((a * Math.Log((vj - cj) / n)) - (phi)) / cj;

        // Each pass fills index i of all three arrays, so the arrays stay aligned.
        for (int i = 0; i < context.Index; i++)
        {
            // Sample points are spaced evenly from 0 up to r0 * vj. For example, with Index = 5
            // and i = 2 the point is r0 * vj * 2 / 4, which is half the range.
            double idcqd = 1d * r0 * vj * i / (context.Index - 1);
            double allcurrentvalue;
            // At the last index idcqd / r0 equals vj, so the logarithm's argument becomes 0 and
            // Math.Log would return negative infinity. The value is therefore forced to 0, which
            // also makes the last product 0.
            if (i == (context.Index - 1))
            {
                allcurrentvalue = 0d;
            }
            else
            {
                allcurrentvalue = i0 * a * Math.Log((vj - idcqd / r0) / n) - i0 * idcqd * s / r0;
            }

            // All three strings use the same decoded format string and the invariant culture, so
            // the decimal separator does not change with the machine's locale.
            idcq[i] = idcqd.ToString(ResourceTextDecoder.DecodeText("", 60015), CultureInfo.InvariantCulture);
            allCurrent[i] = allcurrentvalue.ToString(ResourceTextDecoder.DecodeText("", 60015), CultureInfo.InvariantCulture);
            products[i] = (allcurrentvalue * idcqd).ToString(ResourceTextDecoder.DecodeText("", 60015), CultureInfo.InvariantCulture);
        }
        return (idcq, allCurrent, products);
    }

    /// <summary>
    /// Splits the text into a numeric part and a unit with ValueAndUnitHandler and parses only the
    /// numeric part (Item1). The unit is discarded, so no unit conversion happens here. Text whose
    /// numeric part is not a number makes double.Parse throw FormatException.
    /// </summary>
    internal static double ParseValueWithUnit(string stringValue)
    {
        double value = 0;
        var valueAndUnit = ValueAndUnitHandler.GetValueAndUnit(stringValue);
        // NumberStyles.Any accepts signs, thousands separators, exponents and currency symbols,
        // read with the invariant culture.
        value = double.Parse(valueAndUnit.Item1, NumberStyles.Any, CultureInfo.InvariantCulture);
        return value;
    }

    [Serializable]
    private sealed partial class RowTranslator
    {
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler01;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler02;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler03;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler04;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler05;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler06;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler07;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler08;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler09;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler10;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler11;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler12;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler13;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler14;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler15;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler16;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler17;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler18;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler19;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler20;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler21;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler22;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler23;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler24;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler25;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler26;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler27;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler28;
        public static TranslatorDefinedObject.TranslateFunctionCallBack TranslateHandler29;
        /// <summary>
        /// Predicate delegates that ComputeCoefficientTables assigns lazily. They stay null until
        /// the first call and are then shared by every later call, because they are static.
        /// </summary>
        public static Func<IciBaseParameter, bool> FirstParameterFilter;
        public static Func<IciBaseParameterWithGenericValue.GenericValue, bool> FirstValueFilter;
        public static Func<IciBaseParameterWithGenericValue.GenericValue, bool> SecondValueFilter;
        public static Func<IciBaseParameterWithGenericValue.GenericValue, bool> ThirdValueFilter;
        public static Func<IciBaseParameterWithGenericValue.GenericValue, bool> FourthValueFilter;
        public static Func<IciBaseParameter, bool> FirstIntParameterFilter;
        public static Func<IciBaseParameter, bool> SecondIntParameterFilter;
        public static Func<ParameterRecord, bool> ParameterRecordFilter;
        /// <summary>
        /// Single shared instance whose methods back the cached filter delegates.
        /// </summary>
        public static readonly RowTranslator Instance = new RowTranslator();

        /// <summary>
        /// Copies one row starting at PossitionIndexes.position, reading offsets +2 to +7.
        /// legacyOutputdata must reach at least position + 7, or indexing throws. iciTest must be
        /// an IciSingleTest, or the casts throw.
        /// </summary>
        internal void AddPrimaryMeasurements(TranslatorDefinedObject TranslatorDefinedObject, int? vbin, IciTest iciTest, string[] legacyOutputdata, int outPosSize, long flags, List<MeasurementTranslateError> measurementTranslateErrors)
        {
            string forceUnit;
            string firstValue;
            string secondValue;
            string thirdValue;
            bool isFirstUnit;

            // The parameter comes from offset +2 and the force unit text from offset +3. That unit
            // text is stored as result 8 and also selects which result ids the next three values
            // use.
            AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(158, legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 2], false, true, true));
            forceUnit = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 3];
            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(8, forceUnit, true, true, false));
            firstValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 4];
            // The unit is compared with one decoded string for results 1 to 3 and with two other
            // decoded strings for results 5 to 7. If the unit matches none of them, offsets +4 to
            // +6 are not added at all.
            isFirstUnit = forceUnit == ResourceTextDecoder.DecodeText("", 62266);

            if (isFirstUnit)
            {
                AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(1, firstValue, false, true, true));
            }
            else if (forceUnit == ResourceTextDecoder.DecodeText("", 63349) || forceUnit == ResourceTextDecoder.DecodeText("", 58112))
            {
                AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(5, firstValue, false, true, true));
            }

            secondValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 5];
            if (forceUnit == ResourceTextDecoder.DecodeText("", 62266))
            {
                AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(2, secondValue, false, true, true));
            }
            else if (forceUnit == ResourceTextDecoder.DecodeText("", 63349) || forceUnit == ResourceTextDecoder.DecodeText("", 58112))
            {
                AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(6, secondValue, false, true, true));
            }

            thirdValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 6];
            if (forceUnit == ResourceTextDecoder.DecodeText("", 62266))
            {
                AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(3, thirdValue, false, true, true));
            }
            else if (forceUnit == ResourceTextDecoder.DecodeText("", 63349) || forceUnit == ResourceTextDecoder.DecodeText("", 58112))
            {
                AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(7, thirdValue, false, true, true));
            }

            // Offset +7 is added as result 4 whatever the unit is.
            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(4, legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 7], false, true, true));
        }

        /// <summary>
        /// Reads offsets +2 to +8 from position, plus the absolute index 2, which holds the
        /// force/measure type.
        /// </summary>
        internal void AddSecondaryMeasurements(TranslatorDefinedObject TranslatorDefinedObject, int? vbin, IciTest iciTest, string[] legacyOutputdata, int outPosSize, long flags, List<MeasurementTranslateError> measurementTranslateErrors)
        {
            string forceMeasureType = legacyOutputdata[2];
            IciBaseParameterWithGeneralValue measurementRow;
            string currentValue;
            string settlingTime;
            string limitValue;
            string vbinValue;
            bool doControlledStress;
            bool hasVbinValue;
            // (2048 & flags) == flags holds only when flags has no bit outside 2048, so flags must
            // be 0 or 2048. Convert.ToInt32 runs only in that case, thanks to short-circuit
            // evaluation. It then throws if index 2 is not integer text.
            bool xGreaterThanY = (2048 & flags) == flags && Convert.ToInt32(forceMeasureType) >= 10;
            if (xGreaterThanY)
            {
                AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(166, forceMeasureType, true, true, false));
            }
            // Parameter 108 is added only when FindParameter returns a non-null value.
            measurementRow = FindParameter(108, legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 2], true, true, true);
            if (measurementRow != null)
            {
                AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, measurementRow);
            }
            currentValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 3];
            // TrimEnd removes every trailing 'A' from the current value, and a trailing 's' is
            // removed from the settling time below, so only the number reaches FindParameter.
            AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(28, currentValue.TrimEnd('A'), false, true, true));
            settlingTime = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 4];
            AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(29, settlingTime.TrimEnd('s'), false, true, true));
            limitValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 5];
            // Both limits use the same text from offset +5, and each check asks whether flags is a
            // subset of a mask. For example, flags = 4 adds only limit 13, flags = 32 adds only
            // limit 14, and flags = 0 adds both.
            doControlledStress = (4060 & flags) == flags;
            if (doControlledStress)
            {
                AddLimitToMeasurement(((IciSingleTest)iciTest).Measurement, FindLimit(13, limitValue, false, true, true));
            }
            if ((34 & flags) == flags)
            {
                AddLimitToMeasurement(((IciSingleTest)iciTest).Measurement, FindLimit(14, limitValue, false, true, true));
            }

            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(205, legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 6], false, true, true));
            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(34, legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 7], false, true, true));
            vbinValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 8];
            // Result 263 from offset +8 is skipped when the text starts with a decoded prefix.
            hasVbinValue = !vbinValue.StartsWith(ResourceTextDecoder.DecodeText("", 62972));
            if (hasVbinValue)
            {
                AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(263, vbinValue, false, true, true));
            }
        }

        /// <summary>
        /// Same row layout as AddSecondaryMeasurements, but it reads up to offset +10, so
        /// legacyOutputdata must reach position + 10.
        /// </summary>
        internal void AddTertiaryMeasurements(TranslatorDefinedObject TranslatorDefinedObject, int? vbin, IciTest iciTest, string[] legacyOutputdata, int outPosSize, long flags, List<MeasurementTranslateError> measurementTranslateErrors)
        {
            string forceMeasureType = legacyOutputdata[2];
            string measurementValue;
            string currentValue;
            string settlingTime;
            string firstResult;
            string secondResult;
            string firstPercent;
            string secondPercent;
            string lastValue;
            bool hasLimitUnit;
            bool xGreaterThanY = (2048 & flags) == flags && Convert.ToInt32(forceMeasureType) >= 10;
            if (xGreaterThanY)
            {
                AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(166, forceMeasureType, true, true, false));
            }
            measurementValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 2];
            // Unlike the secondary path, parameter 108 is passed to AddParameterToMeasurement
            // without a null check.
            AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(108, measurementValue, true, true, true));
            currentValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 3];
            AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(28, currentValue.TrimEnd('A'), false, true, true));
            settlingTime = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 4];
            AddParameterToMeasurement(((IciSingleTest)iciTest).Measurement, FindParameter(29, settlingTime.TrimEnd('s'), false, true, true));
            // The limits from offset +5 are considered only when the force/measure type text
            // equals a decoded string. Inside that branch the same flag-subset rules decide
            // between limit 13 and limit 14.
            hasLimitUnit = forceMeasureType == ResourceTextDecoder.DecodeText("", 63167);
            if (hasLimitUnit)
            {
                string limitValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 5];
                bool doControlledStress = (4060 & flags) == flags;
                if (doControlledStress)
                {
                    AddLimitToMeasurement(((IciSingleTest)iciTest).Measurement, FindLimit(13, limitValue, false, true, true));
                }
                if ((34 & flags) == flags)
                {
                    AddLimitToMeasurement(((IciSingleTest)iciTest).Measurement, FindLimit(14, limitValue, false, true, true));
                }
            }

            firstResult = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 6];
            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(205, firstResult, false, true, true));
            secondResult = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 7];
            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(34, secondResult, false, true, true));
            // A trailing '%' is trimmed from offsets +8 and +9. The first value becomes limit 16
            // and the second becomes result 41.
            firstPercent = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 8].TrimEnd('%');
            AddLimitToMeasurement(((IciSingleTest)iciTest).Measurement, FindLimit(16, firstPercent, false, true, true));
            secondPercent = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 9].TrimEnd('%');
            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(41, secondPercent, false, true, true));
            // Offset +10 is always added as result 35.
            lastValue = legacyOutputdata[TranslatorDefinedObject.PossitionIndexes.position + 10];
            AddResultToMeasurement(((IciSingleTest)iciTest).Measurement, FindResult(35, lastValue, false, true, true));
        }
    }
}
