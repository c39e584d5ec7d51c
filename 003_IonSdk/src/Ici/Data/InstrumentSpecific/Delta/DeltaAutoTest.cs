/*
 * Plain holder for a named test, its measurement text lines and a position.
 */
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.InstrumentSpecific.Delta
{
    public class DeltaAutoTest
    {
        public string Name { get; set; }

        public List<string> MeasurementStringLines { get; } = new List<string>();

        public int Position { get; set; }
    }
}
