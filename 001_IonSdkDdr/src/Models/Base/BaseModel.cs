/*
 * Empty root class from which Model and GuIdModel both derive.
 */
namespace Ion.Sdk.Ddr.Models.Base
{
    public class BaseModel : IBaseModel
    {
    }
}
