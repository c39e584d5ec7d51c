using Ion.Models;
using Ion.Sdk.Ddr;
using System;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement
    {
        private async Task<MeasurementResultLimit> UpdateOrCreateLimit(IMeasurementResultLimitInfo info)
        {
            // The limit is created and attached whether or not the info is obsolete.
            MeasurementResultLimit limit = await this.UpdateLimitIfInRegion(info);

            //set the result limits for validation when the results limits do not exist..
            if (!info.IsObsolete)
            {
                // Registers the limit names under this measurement's name for validation, only for
                // limits that are not obsolete.
                ValidationLimitStorage.Instance.AddLimits(Name, info.ResultInfo.Name, 
                    info.LimitInfo.Name, info.TestLimitInfo.Name);
            }
            return limit;
        }
    }
}
