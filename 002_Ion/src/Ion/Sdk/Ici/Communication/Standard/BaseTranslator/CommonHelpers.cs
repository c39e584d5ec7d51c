/*
 * Splits a string on any of several separator strings and drops empty pieces. It then strips
 * trailing line feeds from each remaining piece, so a piece made only of line feeds stays in the
 * list as an empty string.
 */
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal static class CommonHelpers
    {
        public static List<string> DevideStringToChunks(this string dataIn, string[] splitters)
        {
            var temp = dataIn.Split(splitters,StringSplitOptions.RemoveEmptyEntries);
            List<string> result = new List<string>(temp.Length);
            foreach (var partial in temp)
                result.Add(partial.TrimEnd('\n').TrimEnd('\n'));
            return result;
        }
    }
}
