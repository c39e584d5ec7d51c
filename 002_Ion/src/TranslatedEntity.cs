/*
 * Describes one translated item of a segment: an entity type with either an id or a start position
 * and length, plus an optional region mask that starts null.
 */
using Ion.Sdk.Ici.Communication.Standard.CommonPocoObjects;
using Ion.Sdk.Ici.Communication.Standard.MI3102.Translator;

internal class TranslatedEntity
{
    public TranslatingEntityType EntityType { get; set; }
    public int? EntityId { get; set; }
    public int StartPosition { get; set; }
    public int Length { get; set; }
    public RegionChildMask RegionMask { get; set; } = null;

    public TranslatedEntity() { }

    /// <summary>
    /// Leaves StartPosition and Length at 0, so no constructor sets both an id and a position.
    /// </summary>
    public TranslatedEntity(TranslatingEntityType entityType, int entityId)
    {
        EntityType = entityType;
        EntityId = entityId;
    }

    public TranslatedEntity(TranslatingEntityType entityType, int inPos, int length)
    {
        EntityType = entityType;
        EntityId = null;
        StartPosition = inPos;
        Length = length;
    }
}
