/*
 * Builds an IciInstrument from the text lines an instrument sends back when asked for its
 * information. Each line is trimmed and matched on a two-digit prefix that selects the field it
 * fills. The matched prefix forms are stripped from the line, and the rest becomes the value,
 * parsed as a date or integer where needed. After every line is applied, the instrument's Guid is
 * computed from the filled object, and any failure is rethrown as a TranslateException.
 */
#region Using Directives

using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ici.Communication.Standard;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    internal static class InstrumentExtracting
    {
        /// <summary>
        /// Generates an instrument information object from the 
        /// information parsed from the instrument upon request 
        /// of Instrument Information.
        /// </summary>
        public static IciInstrument ExtractFromString(List<string> instArray)
        {
            var inst = new IciInstrument();

            try
            {
                // Calling Count() on a null list throws, and the catch below wraps that in a
                // TranslateException.
                for (var i = 0; i < instArray.Count(); i++)
                {
                    // Only newlines and spaces are trimmed here, so a line that starts with a tab
                    // or carriage return fails every prefix test below and is ignored.
                    var s = instArray[i].TrimStart('\n', ' ');
                    s = s.TrimEnd('\n', ' ');

                    // The prefixes are distinct two-character codes, so each line fills at most
                    // one field. A later line with the same prefix overwrites the earlier value,
                    // except code 17, which appends. Lines with any other prefix are skipped.
                    if (s.StartsWith("01"))
                    {
                        // Replace removes each form wherever it occurs, not only at the start. For
                        // example, "01: MI 3309" becomes "MI 3309", but a value that itself
                        // contains "1:" loses that text too.
                        inst.InstrumentCode =
                                s.Replace("01.", "")
                                    .Replace("01:", "")
                                    .Replace("1:", "")
                                    .Trim();
                    }

                    if (s.StartsWith("02"))
                    {
                        inst.Name = s.Replace("02.", "")
                                        .Replace("02:", "")
                                        .Replace("2:", "")
                                        .Trim();
                    }

                    if (s.StartsWith("03"))
                    {
                        inst.MiName = s.Replace("03.", "")
                                        .Replace("03:", "")
                                        .Replace("3:", "")
                                        .Trim();
                    }

                    if (s.StartsWith("04"))
                    {
                        inst.SoftwareVersion = s.Replace("04.", "")
                                                    .Replace("04:", "")
                                                    .Replace("4:", "")
                                                    .Trim();
                    }

                    if (s.StartsWith("05"))
                    {
                        inst.HardwareVersion = s.Replace("05.", "")
                                                    .Replace("05:", "")
                                                    .Replace("5:", "")
                                                    .Trim();
                    }

                    if (s.StartsWith("06"))
                    {
                        inst.Language = s.Replace("06.", "")
                                            .Replace("06:", "")
                                            .Replace("6:", "")
                                            .Trim();
                    }

                    if (s.StartsWith("07"))
                    {
                        inst.SerialNumber = s.Replace("07.", "")
                                                .Replace("07:", "")
                                                .Replace("7:", "")
                                                .Trim();
                    }

                    if (s.StartsWith("08"))
                    {
                        inst.UserData = s.Replace("08.", "")
                                            .Replace("08:", "")
                                            .Replace("8:", "")
                                            .Trim();
                    }

                    if (s.StartsWith("09"))
                    {
                        inst.DocVersion = s.Replace("09.", "")
                                            .Replace("09:", "")
                                            .Replace("9:", "")
                                            .Trim();
                    }

                    // For codes 11 to 17 and 20, the three-digit "N:" form is listed twice instead
                    // of a one-digit form, so only "NN." and "NN:" are stripped.
                    if (s.StartsWith("11"))
                    {
                        var tmpDate = s.Replace("11.", "")
                                        .Replace("11:", "")
                                        .Replace("11:", "")
                                        .Trim();

                        DateTime htmp;
                        // DateTime.TryParse uses the current culture. Text it cannot read does not
                        // fail the parse; the fixed fallback date below is stored instead.
                        if (!DateTime.TryParse(tmpDate, out htmp))
                        {
                            htmp = new DateTime(1307, 10, 13, 7, 6, 0);
                        }

                        inst.CalibrationDate = htmp;
                    }

                    if (s.StartsWith("12"))
                    {
                        var lochars = s.Replace("12.", "")
                                        .Replace("12:", "")
                                        .Replace("12:", "")
                                        .Trim();
                        int par;
                        // A non-integer memory level count aborts the whole parse. The
                        // TranslateException thrown here is wrapped again by the catch at the end.
                        if (!int.TryParse(lochars, out par))
                        {
                            throw new TranslateException(@"Error parsing InstrumentInfo - Stage 12. Found" + lochars);
                        }

                        inst.NumberOfMemoryLevels = par;
                    }

                    if (s.StartsWith("13"))
                    {
                        var a = s.Replace("13.", "")
                                .Replace("13:", "")
                                .Replace("13:", "")
                                .Trim();

                        inst.StructureGuId = a;
                    }

                    if (s.StartsWith("14"))
                    {
                        inst.ProfileCode = s.Replace("14.", "")
                                            .Replace("14:", "")
                                            .Replace("14:", "")
                                            .Trim();
                    }

                    if (s.StartsWith("15"))
                    {
                        inst.CommProtocolVersion = s.Replace("15.", "")
                                                    .Replace("15:", "")
                                                    .Replace("15:", "")
                                                    .Trim();
                    }

                    if (s.StartsWith("16"))
                    {
                        inst.BinaryMemoryLevelSystemVersion = s.Replace("16.", "")
                                                                .Replace("16:", "")
                                                                .Replace("16:", "")
                                                                .Trim();
                    }

                    if (s.StartsWith("17"))
                    {
                        var lic = s.Replace("17.", "")
                                    .Replace("17:", "")
                                    .Replace("17:", "")
                                    .Trim();

                        // Only a value with exactly one colon becomes a licence. For example, "17:
                        // 3:ABC" is reduced to "3:ABC" and gives Id 3 and Value "ABC". Values with
                        // no colon or several colons are dropped without error.
                        var tmpkinda = lic.Split(':');
                        if (tmpkinda.Length == 2)
                        {
                            int tmpId = 0;
                            if (!int.TryParse(tmpkinda[0], out tmpId))
                            {
                                throw new TranslateException(
                                    string.Format("Error parsing InstrumentInfo - Stage 17. Found{0}", tmpkinda));
                            }
                            inst.Licences.Add(new InstrumentLicences { Id = tmpId, Value = tmpkinda[1] });
                        }
                    }

                    if (s.StartsWith("20"))
                    {
                        var locInt = s.Replace("20.", "")
                                        .Replace("20:", "")
                                        .Replace("20:", "")
                                        .Trim();

                        int par;
                        if (!int.TryParse(locInt, out par))
                        {
                            // This throws a plain Exception rather than a TranslateException, but
                            // the catch below still turns it into a TranslateException.
                            throw new Exception(@"Error parsing InstrumentInfo - Stage 20. Found" + locInt);
                        }

                        inst.InstrumentDbId = par;
                    }
                }

                // The Guid is calculated only after every line has been applied, so it reflects
                // the final field values.
                inst.Guid = inst.CalculateGuid();
            }
            catch (Exception ex)
            {
                // Every failure, including the TranslateExceptions raised above, reaches the
                // caller as one TranslateException with the original exception as its inner
                // exception.
                throw new TranslateException("Parsing Instrument Data", ex);
            }

            return inst;
        }


    }
}
