/*
 * Reverses the decoder's grouping by turning each DeltaAutoTest into its own list of lines,
 * numbered from 1 in list order, so each autotest can be uploaded separately.
 */
using Ion.Sdk.Ici.Data.InstrumentSpecific.Delta;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Translator
{
    public class MI3309AutoTestEncoder
    {
        public MI3309AutoTestEncoder(List<DeltaAutoTest> autoTests)
        {
            deltaAutoTests = autoTests;
        }

        public List<List<string>> Encode()
        {
            var ret = new List<List<string>>();
            int ATno = 1;
            foreach (var autotest in deltaAutoTests)
            {
                var s = new List<string>();
                // The second test named 'Main' gives '#2 Main', and its stored measurement lines
                // follow between the '*AMA' and '*AMD' lines.
                s.Add(string.Format("#{0} {1}", ATno, autotest.Name));
                s.Add("*AMA");
                foreach (var ml in autotest.MeasurementStringLines) s.Add(ml);
                s.Add("*AMD");
                ret.Add(s);
                ATno++;
            }
            return ret;
        }

        List<DeltaAutoTest> deltaAutoTests;
    }
}
