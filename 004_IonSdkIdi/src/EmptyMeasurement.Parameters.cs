/*
 * Delegates parameter creation to UpdateParameterIfInRegion, passing the availability flag through
 * unchanged.
 */
using Ion.Sdk.Ddr;
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement
    {
        private async Task<MeasurementParameter> UpdateOrCreateParameter(IParameterInfo info, bool isAvailable)
        {
            return await this.UpdateParameterIfInRegion(info, isAvailable);
        }
    }
}
