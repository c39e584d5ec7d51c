using System.Collections.Generic;
using Ion.Sdk.Ddr.Interfaces;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.InstrumentModels.InstrumentSupportInfo"/>: an instrument variant that supports an item.
    /// </summary>
    public class InstrumentSupportInfo : CompPropWrapper<Models.InstrumentModels.InstrumentSupportInfo>
    {
        /// <summary>
        /// Wraps the support list of any model that carries one.
        /// </summary>
        public class Factory<T> where T : IInstrumentSupportInfoList
        {
            public IEnumerable<InstrumentSupportInfo> GetInstrumentSupportInfoList(T model) =>
                BaseWrapper.Default.ConvertListToWrappedCompProp<InstrumentSupportInfo, Models.InstrumentModels.InstrumentSupportInfo>(model.InstrumentSupportInfoList);
        }
    }
}
