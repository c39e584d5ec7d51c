/*
 * Numbered segment whose entity list starts empty rather than null.
 */
using System.Collections.Generic;

internal class TranslatedSegment
{
    public int SegmentNumber { get; set; }
    public List<TranslatedEntity> Items { get; set; } = new List<TranslatedEntity>();
}
