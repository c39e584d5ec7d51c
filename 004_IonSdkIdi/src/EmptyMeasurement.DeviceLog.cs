using System;
using System.Threading.Tasks;
using Ion.Models;
using Ion.Sdk.Ddr.Impl;
using Ion.Sdk.Ici.Data;

using DDR = Ion.Sdk.Ddr;

namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement
    {
        /// <summary>
        /// Returns the information if the input is a digital IO &amp; inout.
        /// </summary>
        private async Task<bool> IsDigitalIO(MeasurementParameter item)
        {
            // The parameter's Info must implement DDR.IValueInfo, or the cast throws
            // InvalidCastException.
            DDR.IParameterValueTypeInfo info = await ((DDR.IValueInfo)item.Info).GetValueDataTypeAsync();
            // A value data type id of 9 marks a digital IO.
            return info.Id == 9;
        }

        /// <summary>
        /// Returns the information if the limit belongs to a digital IO &amp; inout.
        /// </summary>
        private async Task<bool> IsDigitalIO(MeasurementResultLimit item)
        {
            // Same check as for parameters, read from the limit's Info.
            DDR.IParameterValueTypeInfo info = await ((DDR.IValueInfo)item.Info).GetValueDataTypeAsync();
            return info.Id == 9;
        }
    }
}
