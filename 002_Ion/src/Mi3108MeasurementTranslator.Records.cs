using System;
using System.Linq;
using System.Text;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Shared;

internal partial class Mi3108MeasurementTranslator
{
    /// <summary>
    /// Adds the value of a general value parameter to a generic value parameter, if a value is set.
    /// </summary>
    /// <param name="iciParameter">The resulting SDK parameter (goes to Ion).</param>
    /// <param name="valueParameter">The resulting SDK value parameter - if NOT null.</param>
    private static void AddParameterValue(IciBaseParameterWithGenericValue iciParameter, IciBaseParameterWithGeneralValue valueParameter)
    {
        if (valueParameter == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(valueParameter.Value))
        {
            return;
        }
        iciParameter.Values.Add(new IciBaseParameterWithGenericValue.GenericValue
        {
            Id = valueParameter.ParameterId,
            Value = valueParameter.Value,
        });
    }

    /// <summary>
    /// Adds a parameter to a measurement and avoids duplicates.
    /// </summary>
    /// <param name="iciMeasurement">A reference to the IciMeasurement instance that a parameter is added to.</param>
    /// <param name="iciParameterToAdd">The parameter to be added to the measurement instance.</param>
    private static void AddParameterToMeasurement(IciMeasurement iciMeasurement, IciBaseParameter iciParameterToAdd)
    {
        if (iciParameterToAdd != null && iciMeasurement.Parameters.Any(p => p.ParameterId == iciParameterToAdd.ParameterId))
        {
            throw new ArgumentException("The parameter is already added to the measurement instance.");
        }

        Mi3102TranslatorDefinedObjects.AddParameterToMeasurement(iciMeasurement, iciParameterToAdd);
    }

    /// <summary>
    /// Adds a result to a measurement and avoids duplicates.
    /// </summary>
    /// <param name="iciMeasurement">A reference to the IciMeasurement instance that a result is added to.</param>
    /// <param name="iciMeasurementResultToAdd">The result to be added to the measurement instance.</param>
    private static void AddResultToMeasurement(IciMeasurement iciMeasurement, IciMeasurementResult iciMeasurementResultToAdd)
    {
        if (iciMeasurementResultToAdd != null && iciMeasurement.Results.Any(r => r.ResultId == iciMeasurementResultToAdd.ResultId))
        {
            throw new ArgumentException("The result is already added to the measurement instance.");
        }

        Mi3102TranslatorDefinedObjects.AddResultToMeasurement(iciMeasurement, iciMeasurementResultToAdd);
    }

    /// <summary>
    /// Adds a limit to a measurement and avoids duplicates.
    /// </summary>
    /// <param name="iciMeasurement">A reference to the IciMeasurement instance that a limit is added to.</param>
    /// <param name="iciMeasurementLimitToAdd">The limit to be added to the measurement instance.</param>
    private static void AddLimitToMeasurement(IciMeasurement iciMeasurement, IciMeasurementLimit iciMeasurementLimitToAdd)
    {
        if (iciMeasurementLimitToAdd != null && iciMeasurement.Limits.Any(l => l.LimitId == iciMeasurementLimitToAdd.LimitId))
        {
            throw new ArgumentException("The limit is already added to the measurement instance.");
        }

        Mi3102TranslatorDefinedObjects.AddLimitsToMeasurement(iciMeasurement, iciMeasurementLimitToAdd);
    }

    /// <summary>
    /// Keeps the leading digits of the value and drops everything from the first non-digit character on.
    /// </summary>
    /// <param name="generalValue">The value to read the leading digits from</param>
    /// <returns>The leading digits as string</returns>
    private static string KeepDigits(string generalValue)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < generalValue.Length; i++)
        {
            char ch = generalValue[i];
            if (!char.IsDigit(ch))
            {
                break;
            }

            sb.Append(ch);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Translate the "Amplitude Source" (V or A) enumeration and return it to the caller.
    /// </summary>
    /// <param name="amplitudeSource">The amplitude source that the "Amplitude Source" enum class holds</param>
    /// <returns>"Amplitude Source" as string</returns>
    private static string MapUnitCode(string amplitudeSource)
    {
        string result;

        if (string.Equals(EnumsGeneralIci.VOLTAGE.GetDisplayName(), amplitudeSource, StringComparison.Ordinal))
        {
            result = "0";
        }
        else if (string.Equals(EnumsGeneralIci.CURRENT.GetDisplayName(), amplitudeSource, StringComparison.Ordinal))
        {
            result = "1";
        }
        else
        {
            throw new ArgumentException("MI30003 the \"Amplitude Source\" sent by the caller was not recognized");
        }

        return result;
    }

    /// <summary>
    /// Translate the "Immittance Function" enumeration and return it to the caller.
    /// </summary>
    /// <param name="immitanceFunctions">The ImmitanceFunction that the "Immittance Function" enum class holds</param>
    /// <returns>"Immittance Function" as string</returns>
    private static string MapTestType(string immitanceFunctions)
    {
        string result;

        if (string.Equals(EnumsMi3003Writings.Z.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal))
        {
            result = "0";
        }
        else if (string.Equals(EnumsMi3003Writings.L.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal))
        {
            result = "1";
        }
        else if (string.Equals(EnumsMi3003Writings.C.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal))
        {
            result = "2";
        }
        else if (string.Equals(EnumsMi3003Writings.Theta.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal) ||
                 string.Equals(EnumsMi3003Writings.R.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal) ||
                 string.Equals(EnumsMi3003Writings.X.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal) ||
                 string.Equals(EnumsMi3003Writings.M.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal) ||
                 string.Equals(EnumsMi3003Writings.D.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal) ||
                 string.Equals(EnumsMi3003Writings.Q.GetDisplayName(), immitanceFunctions, StringComparison.Ordinal))
        {
            result = "3";
        }
        else
        {
            throw new ArgumentException("MI30003 the \"Immittance Function\" sent was not recognized");
        }

        return result;
    }

    /// <summary>
    /// Translate the "Measurement Method" enumeration and return it to the caller.
    /// </summary>
    /// <param name="measurementMethod">The measurement methods that the "Measurement Method" enum class holds</param>
    /// <returns>"Measurement Method" as string</returns>
    private static string MapStatusCode(string measurementMethod)
    {
        string result;

        if (string.Equals(EnumsMi3003Writings.NORMAL.GetDisplayName(), measurementMethod, StringComparison.Ordinal))
        {
            result = "A";
        }
        else if (string.Equals(EnumsMi3003Writings.LCL_DS_ADJUST.GetDisplayName(), measurementMethod, StringComparison.Ordinal))
        {
            result = "B";
        }
        else
        {
            throw new ArgumentException("MI30003 the \"Measurement Method\" sent by the caller was not recognized");
        }

        return result;
    }

    /// <summary>
    /// Translate the "Test Method" enumeration and return it to the caller.
    /// </summary>
    /// <param name="testMethod">The test method that the "Test Method" enum class holds</param>
    /// <returns>"Test Method" as string</returns>
    private static string MapLimitType(string testMethod)
    {
        string result;

        if (string.Equals(EnumsMi3003Writings.CALIBRATED_OPEN.GetDisplayName(), testMethod, StringComparison.Ordinal))
        {
            result = "A";
        }
        else if (string.Equals(EnumsMi3003Writings.CALIBRATED_SHORT.GetDisplayName(), testMethod, StringComparison.Ordinal))
        {
            result = "B";
        }
        else if (string.Equals(EnumsMi3003Writings.CALIBRATED_NULL.GetDisplayName(), testMethod, StringComparison.Ordinal))
        {
            result = "C";
        }
        else
        {
            throw new ArgumentException("MI30003 the \"Test Method\" sent was not recognized");
        }

        return result;
    }

    /// <summary>
    /// Adds the result of the IO operation (read or write to IO port) to the measurement.
    /// </summary>
    /// <param name="iciMeasurement">The measurement that should have the state of the IO operation added.</param>
    /// <param name="iciMeasurementName">The command (to read or write to IO port).</param>
    /// <param name="iciMeasurementResult">The measurement result that represents the state.</param>
    private static void AddResultByFlag(IciMeasurement iciMeasurement, string iciMeasurementName, string iciMeasurementResult)
    {
        AddResultToMeasurement(iciMeasurement, iciMeasurementName == EnumsMi3003Writings.MEAS_CMD_4000.GetDisplayName() ? FindResult(69, iciMeasurementResult, false, true, true) :
            FindResult(68, iciMeasurementResult, false, true, true));
    }

    /// <summary>
    /// Parses a measurement record into one generic value parameter and adds it to the measurement.
    /// </summary>
    /// <param name="iciMeasurement">The Ici measurement.</param>
    /// <param name="commandData">The command data.</param>
    /// <param name="parametersFields">The index of the first field.</param>
    private static void ParseMeasurementRecord(IciMeasurement iciMeasurement, string[] commandData, int parametersFields)
    {
        IciBaseParameterWithGenericValue ibGeneric = new IciBaseParameterWithGenericValue(32)
        {
            Type = IciBaseParameterWithGenericValue.GenericValueType.Value,
        };

        var measName = commandData[parametersFields];
        AddParameterValue(ibGeneric, FindParameter(463, string.IsNullOrEmpty(measName) ? "NO_MEAS_NAME" : measName, false, true, true));

        var field1 = commandData[parametersFields + 1];
        AddParameterValue(ibGeneric, FindParameter(33, field1, false, true, true));

        var field2 = commandData[parametersFields + 2].TrimEnd('%');
        AddParameterValue(ibGeneric, FindParameter(458, field2, false, true, true));

        var field3 = commandData[parametersFields + 3];
        AddParameterValue(ibGeneric, FindParameter(38, field3, false, true, true));

        var field4 = commandData[parametersFields + 4];
        AddParameterValue(ibGeneric, FindParameter(34, field4, false, true, true));

        var field5 = commandData[parametersFields + 5];
        AddParameterValue(ibGeneric, FindParameter(35, field5, false, true, true));

        var field6 = commandData[parametersFields + 6];
        AddParameterValue(ibGeneric, FindParameter(37, field6, false, true, true));

        var field7 = commandData[parametersFields + 7];
        AddParameterValue(ibGeneric, FindParameter(36, field7, false, true, true));

        var testTimeValue = commandData[parametersFields + 8];
        var testTimeValueNormalized = NormalizeDecimalSeparators(testTimeValue);

        if (testTimeValue.EndsWith(EnumsGeneralIci.SECONDS.GetDisplayName()))
        {
            var testTimeValueWithoutSeconds = testTimeValueNormalized.Substring(0, testTimeValueNormalized.Length - 1);

            if (double.TryParse(testTimeValueWithoutSeconds, out var convertedSecondsToDouble))
            {
                // Convert the input (ms expected) to S; the SDK value should always be in S
                double convertedSecondsToInvariantDouble = convertedSecondsToDouble / 1000;

                testTimeValueNormalized = convertedSecondsToInvariantDouble.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        AddParameterValue(ibGeneric, FindParameter(39, testTimeValueNormalized, false, true, true));

        var field9 = commandData[parametersFields + 9];
        AddParameterValue(ibGeneric, FindParameter(40, field9, false, true, true));

        var field10 = commandData[parametersFields + 10];
        AddParameterValue(ibGeneric, FindParameter(41, field10, false, true, true));

        var field11 = commandData[parametersFields + 11];
        AddParameterValue(ibGeneric, FindParameter(42, field11, false, true, true));

        AddParameterToMeasurement(iciMeasurement, ibGeneric);
    }

    /// <summary>
    /// Parses a result record into measurement parameters.
    /// </summary>
    /// <param name="iciMeasurement">The Ici measurement.</param>
    /// <param name="commandData">The command data.</param>
    /// <param name="parametersFields">The index of the first field.</param>
    /// <param name="measurementParameters">The number of measurement parameters; from 3 on, three extra fields are read.</param>
    /// <returns>The number of fields read.</returns>
    private static int ParseResultRecord(IciMeasurement iciMeasurement, string[] commandData, int parametersFields, int measurementParameters)
    {
        var unitCode = commandData[parametersFields];
        AddParameterToMeasurement(iciMeasurement, FindParameter(43, MapUnitCode(unitCode), false, true, false));

        var testType = commandData[parametersFields + 1];
        AddParameterToMeasurement(iciMeasurement, FindParameter(44, MapTestType(testType), false, true, false));

        var statusCode = commandData[parametersFields + 2];
        AddParameterToMeasurement(iciMeasurement, FindParameter(46, MapStatusCode(statusCode), false, true, false));

        var field3 = commandData[parametersFields + 3];
        AddParameterToMeasurement(iciMeasurement, FindParameter(45, field3, false, true, true));

        var field4 = commandData[parametersFields + 4];
        AddParameterToMeasurement(iciMeasurement, FindParameter(49, field4, false, true, true));

        var field5 = commandData[parametersFields + 5];
        AddParameterToMeasurement(iciMeasurement, FindParameter(50, field5, false, true, true));

        if (measurementParameters >= 3)
        {
            var field6 = commandData[parametersFields + 6];
            AddParameterToMeasurement(iciMeasurement, FindParameter(455, KeepDigits(field6), false, true, true));

            var field7 = commandData[parametersFields + 7];
            AddParameterToMeasurement(iciMeasurement, FindParameter(456, field7, false, true, true));

            var field8 = commandData[parametersFields + 8];
            AddParameterToMeasurement(iciMeasurement, FindParameter(457, field8, false, true, true));

            return 9;
        }

        return 6;
    }
}
