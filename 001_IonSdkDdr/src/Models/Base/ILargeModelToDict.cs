namespace Ion.Sdk.Ddr.Models.Base
{
    /// <summary>
    /// Marks a model whose table DataCache indexes by Id (GetModel, GetListFromIds).
    /// </summary>
    public interface ILargeModelToDict
    {
    }
}
