/*
 * Holds a translated item's entity type and id along with a string-to-string Substitutions map.
 */
using System.Collections.Generic;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;

internal class TranslatingEntityDescriptor
{
    public TranslatingEntityType EntityType { get; set; }
    public int EntityId { get; set; }

    public Dictionary<string, string> Substitutions { get; set; }
}
