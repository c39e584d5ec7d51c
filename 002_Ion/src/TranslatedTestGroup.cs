/*
 * Test group identified by name, number and code, owning a segment list that starts empty.
 */
using System.Collections.Generic;

internal class TranslatedTestGroup
{
    public string GroupName { get; set; }
    public int GroupNumber { get; set; }
    public int GroupCode { get; set; }
    public List<TranslatedSegment> Segments { get; set; } = new List<TranslatedSegment>();
}
