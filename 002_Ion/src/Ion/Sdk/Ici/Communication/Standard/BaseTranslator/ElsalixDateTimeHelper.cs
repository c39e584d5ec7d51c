/*
 * Formats a DateTime as day.month.year with 24-hour time, and counts calendar months between two
 * dates using only their year and month.
 */
using System;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal static class ElsalixDateTimeHelper
    {
        public static string ToElsalixDateTime(this DateTime dateTime)
        {
            return dateTime.ToString("dd.MM.yyyy HH:mm:ss");
        }

        public static int MonthDifference(this DateTime lValue, DateTime rValue)
        {
            // Month 3 of one year against month 11 of the year before gives (3 - 11) + 12 * 1 = 4;
            // the order of the arguments does not matter because of Math.Abs.
            return Math.Abs((lValue.Month - rValue.Month) + 12 * (lValue.Year - rValue.Year));
        }
    }
}
