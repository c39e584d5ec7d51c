/*
 * Exposes a parameter's values as a read-only sequence.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ddr
{
    public interface IParameterValueInfoList
    {
        IEnumerable<IParameterValueInfo> ValueInfoList { get; }
    }
}
