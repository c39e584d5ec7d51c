/*
 * Static lookup tables for the MI3295 translator: a status code map used by TranslateFromString,
 * and three unit tables keyed by entity id, for results, limits and parameters, which
 * GetModifiedString consults.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.MI3295.Translator
{
    internal class PropertiesTranslatorDictionaries
    {
        #region Constructor

        public PropertiesTranslatorDictionaries()
        {
        }

        #endregion Constructor

        #region Dictionaries

        /// <summary>
        /// Maps the instrument's status string to the code that is cast to GeneralStatus: 0 and 1
        /// swap, while 2 and 3 stay the same; any other string throws on lookup.
        /// </summary>
        public static Dictionary<string, string> Mi3295StatusTranslationDictionary = new()
        {
                { "0", "1"},
                { "1", "0"},
                { "2", "2"},
                { "3", "3"}
        };

        public static readonly Dictionary<int, string> UnitsForResultsIds = new()
        {
            {275,"Ohm"},

            {276,"Ohm"},

            {277,"Ohm"},

            {280,"A"},

            {281,"A"},

            {282,"A"},

            {298,"V"},

            {418,"V"},

            {419,"V"},

        };

        public static readonly Dictionary<int, string> UnitsForLimitsIds = new()
        {
            {77,"A"},

            {82, "A" },

            {127,"V"},

            {172,"m"},

            {244,"ft"}
        };

        public static readonly Dictionary<int, string> UnitsForParametersIds = new()
        {
            {226,"deg"},

            {280,"A"},

            {281,"A"},

            {282,"Ohm"},
        };

        #endregion private static dictionaries
    }
}
