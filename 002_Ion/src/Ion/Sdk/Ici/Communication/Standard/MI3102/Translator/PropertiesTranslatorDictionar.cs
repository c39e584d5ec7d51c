/*
 * A plain holder that pairs a TranslatingEntityType and an integer Id with a string-to-string
 * dictionary, with no behaviour of its own.
 */
#region Using directives

using System.Collections.Generic;

#endregion

namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
    internal class PropertiesTranslatorDictionar
    {
        #region Exposed Properties

        public TranslatingEntityType Familly { get; set; }

        public int Id { get; set; }

        public Dictionary<string, string> Dictionary { get; set; }
        #endregion
    }
}
