namespace Ion.Sdk.Ddr.Models.Base
{
    /// <summary>
    /// A model identified by a string GuId.
    /// </summary>
    public interface IGuIdModel : IBaseModel
    {
        string GuId { get; set; }
    }
}
