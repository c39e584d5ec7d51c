/*
 * Maps a profile code string to an old instrument family. A static constructor fills a lookup
 * table once. The table pairs each family with the profile codes it accepts, some written as
 * literals and some produced by ResourceTextDecoder. The decode method then scans that table with
 * a case-insensitive comparison. It returns the first family whose list holds the code, or Unknown
 * when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ion.Sdk.Ici
{
    internal class InstrumentDecoderHelper
    {
        /// <summary>
        /// Keyed by family; each value lists the profile codes that identify that family. It is
        /// assigned only in the static constructor and read by the decode method.
        /// </summary>
        private static readonly Dictionary<OldInstrumentFamilyId, string[]> oldInstrumentsTable;

        /// <summary>
        /// Runs once before the type is first used, so the table is complete before any call to the
        /// decode method.
        /// </summary>
        static InstrumentDecoderHelper()
        {
            // The table is built in a local and assigned at the end, so the field is set only
            // after every family has been added. Add throws on a repeated key, so each family can
            // appear only once.
            var temp = new Dictionary<OldInstrumentFamilyId, string[]>();
            temp.Add(OldInstrumentFamilyId.VirtualAtXa, new[] { "OMICRON EurotestXA" , "OMICRON VirtualAT" });
            temp.Add(OldInstrumentFamilyId.StepContactMeter, new[] { "OMICRON-MEPPA" });
            // These profile codes come from ResourceTextDecoder at type initialization, not from
            // literals, so their text is only known at run time.
            temp.Add(OldInstrumentFamilyId.EurotestXe, new[] { ResourceTextDecoder.DecodeText("", 60671), ResourceTextDecoder.DecodeText("", 59358), ResourceTextDecoder.DecodeText("", 58756), ResourceTextDecoder.DecodeText("", 63006), ResourceTextDecoder.DecodeText("", 57972), ResourceTextDecoder.DecodeText("", 62193), ResourceTextDecoder.DecodeText("", 57404), ResourceTextDecoder.DecodeText("", 61164), ResourceTextDecoder.DecodeText("", 59461), ResourceTextDecoder.DecodeText("", 62143), ResourceTextDecoder.DecodeText("", 57445), ResourceTextDecoder.DecodeText("", 58520), ResourceTextDecoder.DecodeText("", 59889), ResourceTextDecoder.DecodeText("", 58274), ResourceTextDecoder.DecodeText("", 58137), ResourceTextDecoder.DecodeText("", 60614), ResourceTextDecoder.DecodeText("", 60620), ResourceTextDecoder.DecodeText("", 59635), ResourceTextDecoder.DecodeText("", 59061), ResourceTextDecoder.DecodeText("", 61453), ResourceTextDecoder.DecodeText("", 63575), ResourceTextDecoder.DecodeText("", 59016), ResourceTextDecoder.DecodeText("", 59958), ResourceTextDecoder.DecodeText("", 61203), ResourceTextDecoder.DecodeText("", 62816), ResourceTextDecoder.DecodeText("", 61520), ResourceTextDecoder.DecodeText("", 62029), ResourceTextDecoder.DecodeText("", 61446), ResourceTextDecoder.DecodeText("", 62389), ResourceTextDecoder.DecodeText("", 61654), ResourceTextDecoder.DecodeText("", 58135), ResourceTextDecoder.DecodeText("", 59805), ResourceTextDecoder.DecodeText("", 58848), ResourceTextDecoder.DecodeText("", 63556), ResourceTextDecoder.DecodeText("", 59810), ResourceTextDecoder.DecodeText("", 58548), ResourceTextDecoder.DecodeText("", 60172), ResourceTextDecoder.DecodeText("", 61144), ResourceTextDecoder.DecodeText("", 61888), ResourceTextDecoder.DecodeText("", 61579), ResourceTextDecoder.DecodeText("", 58950), ResourceTextDecoder.DecodeText("", 59846), ResourceTextDecoder.DecodeText("", 63201), ResourceTextDecoder.DecodeText("", 60735), ResourceTextDecoder.DecodeText("", 63201), ResourceTextDecoder.DecodeText("", 61875), ResourceTextDecoder.DecodeText("", 61374), ResourceTextDecoder.DecodeText("", 60086), ResourceTextDecoder.DecodeText("", 60940), ResourceTextDecoder.DecodeText("", 58958), ResourceTextDecoder.DecodeText("", 59376) });
            temp.Add(OldInstrumentFamilyId.DeltaPat, new[] { "DeltaPAT 120A", "DeltaPro 2", "DeltaPlus 5", "DeltaPAT 4", "DeltaPAT" });
            temp.Add(OldInstrumentFamilyId.EurotestPv, new[] { ResourceTextDecoder.DecodeText("", 61853), ResourceTextDecoder.DecodeText("", 61795), ResourceTextDecoder.DecodeText("", 60561), ResourceTextDecoder.DecodeText("", 61378), ResourceTextDecoder.DecodeText("", 62266), ResourceTextDecoder.DecodeText("", 58918), ResourceTextDecoder.DecodeText("", 59146), ResourceTextDecoder.DecodeText("", 63489), ResourceTextDecoder.DecodeText("", 59421), ResourceTextDecoder.DecodeText("", 62731), ResourceTextDecoder.DecodeText("", 63165), ResourceTextDecoder.DecodeText("", 59525), ResourceTextDecoder.DecodeText("", 61512), ResourceTextDecoder.DecodeText("", 60970), ResourceTextDecoder.DecodeText("", 58481), ResourceTextDecoder.DecodeText("", 57397), ResourceTextDecoder.DecodeText("", 58373), ResourceTextDecoder.DecodeText("", 57782) });
            oldInstrumentsTable = temp;
        }

        /// <summary>
        /// Matching ignores case: "deltapat 4" returns DeltaPat because it equals "DeltaPAT 4"
        /// under OrdinalIgnoreCase.
        /// </summary>
        internal static OldInstrumentFamilyId DecodeOldInstrumentFamilyFromProfileCode(string profileCode)
        {
            bool containsProfileCode = false;

            // Walks the families in dictionary enumeration order and stops at the first list that
            // contains the code. If a code were listed under two families, the result would follow
            // that order.
            foreach (var tableItem in oldInstrumentsTable)
            {
                var profileFamily = tableItem.Key;
                var availableProfiles = tableItem.Value;

                containsProfileCode = availableProfiles.Contains(profileCode, StringComparer.OrdinalIgnoreCase);

                if (!containsProfileCode)
                {
                    // This family's list lacks the code, so the scan moves on to the next family.
                    continue;
                }

                return profileFamily;
            }

            // Reached only when no family's list matched the code.
            return OldInstrumentFamilyId.Unknown;
        }
    }
}
