/*
 * Base model that is identifiable and has a settable name.
 */
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ddr.Models.Base
{
    public interface IModel : IBaseModel,IIdentifiableObject
    {
        string Name { get; set; }
    }
}
