/*
 * Defines a contract for objects exposing string keys that take a MetaDatum list and return one,
 * either directly or through a Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public interface IMetadatumObject
    {
        string[] Keys { get; }
        List<MetaDatum> SaveTo(List<MetaDatum> metadatumList);
        Task<List<MetaDatum>> SaveToAsync(List<MetaDatum> metadatumList);
    }
}
