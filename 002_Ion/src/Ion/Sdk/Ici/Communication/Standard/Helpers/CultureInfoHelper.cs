using System;
using System.Threading;

namespace Ion.Sdk.Ici.Communication.Standard.Helpers
{
	public class CultureInfoHelper
	{
		public static string GetCultureInfoFixedString(string strIn)
		{
			string text;
			bool flag = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ".";
			if (flag)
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
