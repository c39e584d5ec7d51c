/*
 * Builds FilteredCommand responses whose command and payload texts come from ResourceTextDecoder
 * lookups, plus one key constant. Each factory returns a new command and keeps no state; the CRC
 * factory computes part of its payload by checksumming a decoded prefix plus the caller's text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ion.Sdk.Ipp;

internal static class Mi3108CommandFactory
{
    public class ResponseFactory
    {
        /// <summary>
        /// The flag picks one of two decoded payload texts; the command text and the final false
        /// argument stay the same.
        /// </summary>
        public static FilteredCommand ForFlag(bool flag)
        {
            return new FilteredCommand(ResourceTextDecoder.DecodeText("", 60217),
                flag ? ResourceTextDecoder.DecodeText("", 58139) : ResourceTextDecoder.DecodeText("", 58213),
                (Func<IEnumerable<string>, bool>)null, false);
        }

        public static FilteredCommand Unknown()
        {
            return new FilteredCommand(ResourceTextDecoder.DecodeText("", 57403), null,
                (Func<IEnumerable<string>, bool>)null, false);
        }

        public static FilteredCommand BuildCrcTag(string text, Encoding encoding)
        {
            var crc = new Crc16();
            // The checksum covers the decoded prefix and the text together, encoded with the
            // caller's encoding, so one text under two encodings can give two values.
            ushort checksum = crc.CalculateCrc16(encoding.GetBytes(ResourceTextDecoder.DecodeText("", 57660) + text));
            // The tag keeps the text readable and appends a separator, the checksum formatted with
            // a decoded format string, and a closing text.
            string tag = text + ResourceTextDecoder.DecodeText("", 58297) +
                         checksum.ToString(ResourceTextDecoder.DecodeText("", 59983)) +
                         ResourceTextDecoder.DecodeText("", 60930);

            return new FilteredCommand(ResourceTextDecoder.DecodeText("", 57708), tag,
                (Func<IEnumerable<string>, bool>)null, true);
        }

        public static FilteredCommand Empty()
        {
            return new FilteredCommand(ResourceTextDecoder.DecodeText("", 57556), null,
                (Func<IEnumerable<string>, bool>)null, true);
        }

        public static FilteredCommand FromValueSuccess(int value)
        {
            return new FilteredCommand(ResourceTextDecoder.DecodeText("", 63332), value.ToString(),
                (Func<IEnumerable<string>, bool>)null, true);
        }

        /// <summary>
        /// Differs from FromValueSuccess only in its command text and in passing false as the final
        /// argument.
        /// </summary>
        public static FilteredCommand FromValueFailure(int value)
        {
            return new FilteredCommand(ResourceTextDecoder.DecodeText("", 59509), value.ToString(),
                (Func<IEnumerable<string>, bool>)null, false);
        }

        public static FilteredCommand Default()
        {
            return new FilteredCommand(ResourceTextDecoder.DecodeText("", 59778), null,
                (Func<IEnumerable<string>, bool>)null, true);
        }
    }

    public static class ModuleConstants
    {
        public const string PvModulesKey = "pvmodules";
    }
}
