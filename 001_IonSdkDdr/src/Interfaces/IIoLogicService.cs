/*
 * Service contract that returns a list of items of type T.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ddr.Interfaces
{
    public interface IIoLogicService<T>
    {
        List<T> GetList();
    }
}
