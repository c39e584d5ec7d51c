using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// EmptyMeasurement: Measurement PlugIn that allows the DataColletor to us this as a place holder. PlugIns for
    /// particular ME boards
    /// can use this to read information from it (like global parameters) but do not executing any 'logic'.
    /// </summary>
    public partial class EmptyMeasurement : Measurement
    {
        public async Task ApplyFuseAsync(FuseBase fuse)
        {
            if (fuse != null)
                await fuse.ApplyToAsync(this);
        }

	}

    public class UnknownMeasurementException : Exception
    {
        public int MeasurementId { get; }

        public UnknownMeasurementException(int id) : base(String.Format(
										"The requested measurement with id '{0}' is unknown in the current configurator or it does not support the requested "
										+ "operation.", id))
        {
            MeasurementId = id;
        }
    }

    public class UnknownInspectionException : Exception
    {
        public int InspectionId { get; }

        public UnknownInspectionException(int id) : base(String.Format(
										"The requested inspection with id '{0}' is unknown in the current configurator or it does not support the requested "
										+ "operation.", id))
        {
            InspectionId = id;
        }
    }

    public class ObsoleteObjectException : Exception
        {
            public ObsoleteObjectException(string message) : base(message)
            {

            }
        }

    public class GlobalParametersValue
    {
        public GlobalParametersValue()
        {
            
        }

        public GlobalParametersValue(int id, string value)
        {
            this.Id = id;
            this.Value = value;
        }

        public int Id { get; set; }
        public string Value { get; set; }
    }
}
