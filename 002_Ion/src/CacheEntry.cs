/*
 * Holds one registry record: a stage kind, a number and string attributes.
 */
using System.Collections.Generic;

internal class CacheEntry
{
    public ProcessingStage Kind { get; set; }

    public int Number { get; set; }

    public Dictionary<string, string> Attributes { get; set; }
}
