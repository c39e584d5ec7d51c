/*
 * Gives an implementing model a settable list of instrument support entries.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ddr.Interfaces
{
    using Ion.Sdk.Ddr.Models.InstrumentModels;
    public interface IInstrumentSupportInfoList
    {
        List<InstrumentSupportInfo> InstrumentSupportInfoList { get; set; }
    }
}
