using Ion.Sdk.Ddr.Models.InstrumentModels;
using System.Collections.Generic;

namespace Ion.Sdk.Ddr.Interfaces
{
    /// <summary>
    /// Lists the instruments that support an item.
    /// </summary>
    public interface IInstrumentSupportInfoList
    {
        List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; }
    }
}
