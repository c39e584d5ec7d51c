using Ion.Sdk.Ici.Data.Measurements;

/// <summary>
/// The measurement a graph is built for and the number of points in each of its streams.
/// </summary>
internal struct GraphContext
{
    public int Index;
    public IciMeasurement Measurement;
}
