/*
 * Normalises measured values and their units as strings. AddUnitIfMissing spells out a trailing
 * metric prefix and appends the unit. GetDataValueWithUnit uses the regex split in GetValueAndUnit
 * to turn a value into "number:unit" text.
 */
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using System;
using System.Text.RegularExpressions;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal static class ValueAndUnitHandler
    {
        /// <summary>
        /// dataIn must be non-null and contain a non-space character, because the prefix step reads
        /// its last character. For example, "5k" with "Ohm" becomes "5kilo" and then "5kiloOhm".
        /// </summary>
        public static string AddUnitIfMissing(string dataIn, string unit)
        {
            dataIn = dataIn.Trim();

            if (dataIn.EndsWith(" " + unit))
                return dataIn;

            dataIn = MovePrefixIfExists(dataIn);

            dataIn = dataIn.TrimEnd();

            if (!dataIn.EndsWith(unit))
            {
                if (dataIn.EndsWith(" " + unit))
                    return dataIn;

                return dataIn + unit;
            }

            return dataIn;
        }

        private static string MovePrefixIfExists(string value)
        {
            value = value.Trim();

            // Only the last character decides, but Replace then rewrites every occurrence of that
            // letter in the whole string.
            switch (value[value.Length - 1])
            {
                case 'k':
                    return value.Replace("k", "kilo");

                case 'm':
                    return value.Replace("m", "milli");

                case 'M':
                    return value.Replace("M", "mega");

                default:
                    return value;
            }
        }

        /// <summary>
        /// For "12.5 V" the unit is "V", so five characters stay and the result is "12.5:V". A bare
        /// "3" gives "3:", and null or empty gives null.
        /// </summary>
        public static string GetDataValueWithUnit(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            var postFix = GetPossibleUnitAndValue(value.Trim());
            var dataValue = !string.IsNullOrEmpty(postFix)
                ? value.Trim().Substring(0, value.Trim().Length - postFix.Trim().Length)
                : value.Trim();

            postFix = string.IsNullOrEmpty(postFix) ? "" : postFix;

            return (dataValue.Trim() + ":" + postFix.Trim()).Trim();
        }

        public static string GetPossibleUnitAndValue(string dataIn)
        {
            var (_, text) = GetValueAndUnit(dataIn);
            return text;
        }

        public static (string, string) GetValueAndUnit(string text)
        {
            // The first number found anywhere is matched and leading text is skipped. Group 2
            // returns its last repeated capture, and group 4 is the non-digit run after optional
            // spaces. With no match, both parts are empty.
            Regex regex = new Regex(@"((-?\d+\.?\d*)+(\s*)(\D*))");
            var match = regex.Match(text);

            return match.Success
                ?(match.Groups[2].Value, match.Groups[4].Value)
                :("","");
        }
    }
}
