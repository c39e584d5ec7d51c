/*
 * Adds a settable, nullable BaseId to a model.
 */
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ddr.Models.Base
{
    public interface IBaseTrModelWithBaseId
    {
        int? BaseId { get; set; }

    }
}
