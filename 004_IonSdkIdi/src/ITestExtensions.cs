using Ion.Sdk.Ubasic.Commands;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Extension method for ITest.
    /// </summary>
    public static class ITestExtensions
    {
        /// <summary>
        /// IsEmpty is only applicable for a single test or an empty inspection.
        /// </summary>
        public static bool IsEmpty(this ITest test)
        {
            if (test is SingleTest singleTest)
            {
                // A single test counts as empty only when its measurement is an EmptyMeasurement;
                // a null measurement yields false.
                return singleTest.Measurement is EmptyMeasurement;
            }
            if (test is IEmptyInspection)
            {
                return true;
            }
            // Every other test kind, including null, is reported as not empty.
            return false;
        }
        /// This method locates the Measurement of a particular test.
        /// For a SingleTest it is the measurement of the test, for any
        /// other test it is null.
        public static Measurement GetMeasurement(this ITest test)
        {
            SingleTest singleTest = test as SingleTest;
            // Returns null for any non-SingleTest, including a null test, so callers must handle
            // null before using the result.
            if (test is SingleTest == false)
            {
                return null;
            }
            return singleTest.Measurement;
        }
    }

    public class MeasurementChangedEventArgs : System.EventArgs
    {

    }
}
