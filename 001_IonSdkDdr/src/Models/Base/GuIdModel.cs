/*
 * Abstract base for models identified by a string GuId instead of an integer Id.
 */
namespace Ion.Sdk.Ddr.Models.Base
{
    public abstract class GuIdModel : BaseModel, IGuIdModel
    {
        public string GuId { get; set; }
    }
}
