/*
 * Holds MI3309 value translation tables that are loaded once from the embedded
 * Mi3309ValueTranslator.xml and looked up by entity family and id. Each EnumTranslator element
 * becomes one entry whose dictionary maps EnumValue key attributes to the element text.
 */
using Ion.Sdk.Ici.Communication.Standard.BaseTranslator;
using Ion.Sdk.Ici.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Translator
{
    internal class PropertiesTranslatorDictionar
    {
        public TranslatingEntityType Familly { get; set; }
        public int Id { get; set; }
        public Dictionary<string, string> Dictionary { get; set; }
    }

    internal class PropertiesTranslatorDictionaries
    {
        /// <summary>
        /// Null until the first lookup fills it; later lookups reuse the same list.
        /// </summary>
        static List<PropertiesTranslatorDictionar> _dictionaries;
        
        public static PropertiesTranslatorDictionar GetByFamilyAndId(TranslatingEntityType familly, int id)
        {
            if (_dictionaries == null)
                _dictionaries = LoadValueDictionaryTranslatorValues();
            // Returns null when no entry matches, and SingleOrDefault throws
            // InvalidOperationException when the file has two entries with the same family and id.
            return _dictionaries.SingleOrDefault(x=>x.Familly == familly && x.Id == id);
        }

        private static List<PropertiesTranslatorDictionar> LoadValueDictionaryTranslatorValues()
        {
            var result = new List<PropertiesTranslatorDictionar>();
            var fileContent = InternalXmlLoader.LoadXmlFileFromInternalResources("Mi3309ValueTranslator.xml");

            var valueEntries = fileContent.Elements("EnumTranslator");

            // Enumeration data
            foreach (var entry in valueEntries)
            {
                var current = new PropertiesTranslatorDictionar
                {
                    Familly = (TranslatingEntityType)Convert.ToInt32(entry.Attribute("type")?.Value),
                    Id = Convert.ToInt32(entry.Attribute("id")?.Value)


                };

                var enumEntries = entry.Elements("EnumValue");
                var dictionary = new Dictionary<string, string>();
                foreach (var enumEntry in enumEntries)
                {
                    // An EnumValue without a key throws InvalidOperationException, and a repeated
                    // key within one EnumTranslator makes Dictionary.Add throw ArgumentException.
                    dictionary.Add(enumEntry.Attribute("key")?.Value ?? throw new InvalidOperationException(), enumEntry.Value);
                }

                current.Dictionary = dictionary;

                result.Add(current);
            }
       

            return result;
        }
    }
}
