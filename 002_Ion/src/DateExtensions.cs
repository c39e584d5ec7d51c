using System;

/// <summary>
/// Various DateTime extensions
/// </summary>
static class DateExtensions
{
    /// <summary>
    /// Formats the date as text.
    /// </summary>
    public static string FormatDate(this DateTime date)
    {
        string formatted = date.ToString(ResourceTextDecoder.DecodeText("", 62493));
        return formatted;
    }

    /// <summary>
    /// Returns the number of whole calendar months between the two dates.
    /// </summary>
    public static int MonthsBetween(this DateTime first, DateTime second)
    {
        int months = Math.Abs(first.Month - second.Month + 12 * (first.Year - second.Year));
        return months;
    }
}
