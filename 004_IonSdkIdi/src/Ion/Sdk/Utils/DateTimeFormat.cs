/*
 * Holds .NET custom date and time format strings, day-first and 24-hour, plus Win10 variants with
 * a space after each date dot.
 */
namespace Ion.Sdk.Utils
{
    #region Objects

    static class DateTimeFormat
    {
        public const string LongDateTime = @"dd.MM.yyyy HH:mm:ss";
        public const string LongDateTime_Win10 = @"dd. MM. yyyy HH:mm:ss";
        public const string Date = @"dd.MM.yyyy";
        public const string Date_Win10 = @"dd. MM. yyyy";
        public const string Time = @"HH:mm:ss";
    }

    #endregion // Objects
}
