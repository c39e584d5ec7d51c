/// <summary>
/// Two position indexes; the first starts at 1 and the second at 0.
/// </summary>
internal class PositionIndexes
{
    public int FirstIndex { get; set; } = 1;
    public int SecondIndex { get; set; }
}
