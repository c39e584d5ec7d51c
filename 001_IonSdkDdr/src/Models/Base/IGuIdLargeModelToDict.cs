namespace Ion.Sdk.Ddr.Models.Base
{
    /// <summary>
    /// Marks a GuId model whose table DataCache indexes by GuId.
    /// </summary>
    public interface IGuIdLargeModelToDict
    {
    }
}
