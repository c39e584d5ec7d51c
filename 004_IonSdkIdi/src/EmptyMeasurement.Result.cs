/*
 * Delegates result creation to UpdateResultIfInRegion, which creates the result for Region and
 * attaches this measurement.
 */
using Ion.Models;
using Ion.Sdk.Ddr;
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement
    {
        private async Task<MeasurementResult> UpdateOrCreateResult(IMeasurementResultInfo info)
        {
            return await this.UpdateResultIfInRegion(info);
        }
    }
}
