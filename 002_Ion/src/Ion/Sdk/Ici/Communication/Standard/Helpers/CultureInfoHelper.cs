/*
 * Swaps commas and dots so a numeric string matches the current thread culture's decimal
 * separator.
 */
using System;
using System.Threading;

namespace Ion.Sdk.Ici.Communication.Standard.Helpers
{
	public class CultureInfoHelper
	{
		public static string GetCultureInfoFixedString(string strIn)
		{
			string text;
			// Every occurrence is replaced; any separator other than "." yields commas, so "1.5"
			// becomes "1,5".
			if (Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".")
			{
				text = strIn.Replace(",", ".");
			}
			else
			{
				text = strIn.Replace(".", ",");
			}
			return text;
		}
	}
}
