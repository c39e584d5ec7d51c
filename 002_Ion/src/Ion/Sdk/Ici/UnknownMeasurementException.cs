using System;

namespace Ion.Sdk.Ici
{
    /// <summary>
    /// The exception that is thrown when a measurement ID is not found in the measurement definition file.
    /// </summary>
    internal class UnknownMeasurementException : Exception
    {
        public Int32 MeasurementId { get; }

        internal UnknownMeasurementException(Int32 measurementId)
            : base("Measurement ID not found in file.")
        {
            MeasurementId = measurementId;
        }
    }
}
