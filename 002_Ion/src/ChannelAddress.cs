/// <summary>
/// Immutable address of a channel, given as board, port and slot.
/// </summary>
internal class ChannelAddress
{
    private readonly int boardId;
    private readonly int portId;
    private readonly int slotIndex;

    public int BoardId => boardId;
    public int PortId => portId;
    public int SlotIndex => slotIndex;

    public ChannelAddress( int boardId, int portId, int slotIndex )
    {
        this.boardId = boardId;
        this.portId = portId;
        this.slotIndex = slotIndex;
    }
}
