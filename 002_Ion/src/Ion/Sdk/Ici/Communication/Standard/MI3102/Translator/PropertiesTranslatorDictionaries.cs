/*
 * Provides translation dictionaries keyed by an entity family and an id, read from the embedded
 * Mi3102ValueTranslator.xml. The file is parsed once, on the first lookup, into a static list.
 * Each EnumTranslator element becomes one entry, and its EnumValue children become key-to-text
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ici.Communication.Standard.MI3102.Translator
{
    /// <summary>
    /// One translator entry: a family and id that identify it, and a map from key to translated
    /// text.
    /// </summary>
    internal class PropertiesTranslatorDictionary
    {
        public TranslatingEntityType Familly { get; set; }

        public int Id { get; set; }

        public Dictionary<string, string> Dictionary { get; set; }

    }

    internal class PropertiesTranslatorDictionaries
    {
        private static List<PropertiesTranslatorDictionary> _dictionaries;

        public static PropertiesTranslatorDictionary GetByFamilyAndId(TranslatingEntityType familly, int id)
        {
            // The list is loaded on the first call and reused for every later call.
            if (_dictionaries == null)
                _dictionaries = LoadValueDictionaryTranslatorValues();

            // Returns null when no entry matches. SingleOrDefault throws if the file holds two
            // entries with the same family and id.
            return _dictionaries.SingleOrDefault(x => x.Familly == familly && x.Id == id);
        }

        private static List<PropertiesTranslatorDictionary> LoadValueDictionaryTranslatorValues()
        {
            var result = new List<PropertiesTranslatorDictionary>();
            var document = Ion.Sdk.Ici.Communication.Standard.BaseTranslator.InternalXmlLoader.LoadXmlFileFromInternalResources("Mi3102ValueTranslator.xml");
            foreach (var item in document.Elements("EnumTranslator"))
            {
                // A missing type or id attribute gives Convert.ToInt32(null), which is 0.
                var temp = new PropertiesTranslatorDictionary()
                {
                    Familly = (TranslatingEntityType)Convert.ToInt32(item.Attribute("type")?.Value),
                    Id = Convert.ToInt32(item.Attribute("id")?.Value)
                };
                var tempValues = new Dictionary<string, string>();

                foreach (var value in item.Elements("EnumValue"))
                {
                    // A missing key attribute throws InvalidOperationException, and a repeated key
                    // within one translator throws from Dictionary.Add. The element's text becomes
                    // the value.
                    tempValues.Add(value.Attribute("key")?.Value ?? throw new InvalidOperationException(), value.Value);
                }

                temp.Dictionary = tempValues;
                result.Add(temp);
            }

            return result;
        }


    }
}
