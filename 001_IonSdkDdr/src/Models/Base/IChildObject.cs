/*
 * Exposes a read-only, nullable parent id.
 */
using Ion.Sdk.Ddr;
using System.Runtime.Serialization.Json;

namespace Ion.Sdk.Ddr.Models.Base
{
    public interface IChildObject
    {
        int? ParentId { get; }
    }
}
