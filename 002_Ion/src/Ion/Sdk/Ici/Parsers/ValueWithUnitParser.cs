using System;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Idi;

namespace Ion.Sdk.Ici.Parsers
{
    public static class ValueWithUnitParser
    {
        /// <summary>
        /// Tries to parse a string that contains a numeric value and unit to the value, unit and
        /// prefix codes to be used in various PropertyWorx/DataWorx/NodeWorx input fields.
        /// </summary>
        /// <returns>`null` if the text could not be parsed into a valid value.</returns>
        public static async Task<(string Value, string Prefix, IUnitInfo Unit)?> TryParseAsync(string text)
        {
            var data = await NumberWithUnitValueData.FromAsync(text);

            if (!data.IsValid)
            {
                return null;
            }

            var value = data.IsNegative ? "-" + data.Value : data.Value;
            var prefix = data.UnitPrefixInfo?.CodedValue;
            var unitInfo = data.UnitInfo;

            return (value, prefix, unitInfo);
        }
    }
}
