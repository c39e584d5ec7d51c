/*
 * Groups autotest text lines into DeltaAutoTest objects: each '#' line starts a new one, and the
 * '@' lines after it become its measurement lines, while other lines are skipped.
 */
using Ion.Sdk.Ici.Data.InstrumentSpecific.Delta;
using System;
using System.Collections.Generic;

namespace Ion.Sdk.Ici.Communication.Standard.MI3309.Translator
{
	public class MI3309AutoTestDecoder
	{
		public MI3309AutoTestDecoder(List<string> autoTests)
		{
			autotests = autoTests;
		}

		public List<DeltaAutoTest> Decode()
		{
			var ret = new List<DeltaAutoTest>();
			DeltaAutoTest dat = null;
			foreach (var s in autotests)
			{
				if (s.StartsWith("#"))
				{
					// The name is the text after the first space, so '#3 Main' gives 'Main'.
					dat = new DeltaAutoTest() { Name = s.Substring(s.IndexOf(' ') + 1) };
					ret.Add(dat);
				}
				if (s.StartsWith("@")) dat.MeasurementStringLines.Add(s);
			}
			return ret;
		}

		List<string> autotests;
	}
}
