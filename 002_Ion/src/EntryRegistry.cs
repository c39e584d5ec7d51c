/*
 * Builds a static list of CacheEntry records from an embedded XML resource on the first Find call
 * and answers lookups by kind and number. Load turns each matching element into an entry whose
 * Kind and Number come from two attributes, with Attributes filled from keyed child elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class EntryRegistry
{
    private static List<CacheEntry> s_entries;

    public static CacheEntry Find(ProcessingStage kind, int number)
    {
        if (s_entries == null)
        {
            s_entries = Load();
        }

        // SingleOrDefault returns null when nothing matches and throws when two entries share a
        // kind and number.
        return s_entries.SingleOrDefault(entry => entry.Kind == kind && entry.Number == number);
    }

    private static List<CacheEntry> Load()
    {
        var entries = new List<CacheEntry>();
        var root = EmbeddedXmlLoader.LoadEmbeddedXml(ResourceTextDecoder.DecodeText("", 60622));

        foreach (var element in root.Elements(ResourceTextDecoder.DecodeText("", 63210)))
        {
            // Convert.ToInt32 turns a missing attribute, passed as null, into 0.
            var entry = new CacheEntry
            {
                Kind = (ProcessingStage)Convert.ToInt32(element.Attribute(ResourceTextDecoder.DecodeText("", 61369))?.Value),
                Number = Convert.ToInt32(element.Attribute(ResourceTextDecoder.DecodeText("", 61526))?.Value)
            };

            var attributes = new Dictionary<string, string>();
            foreach (var child in element.Elements(ResourceTextDecoder.DecodeText("", 62503)))
            {
                // A child without the key attribute throws, and Dictionary.Add throws on a
                // repeated key.
                var key = child.Attribute(ResourceTextDecoder.DecodeText("", 58847))?.Value
                          ?? throw new InvalidOperationException();
                attributes.Add(key, child.Value);
            }

            entry.Attributes = attributes;
            entries.Add(entry);
        }

        return entries;
    }
}
