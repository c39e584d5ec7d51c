/*
 * Maps a profile name to a file-owner string, with every compared and returned text fetched from
 * ResourceTextDecoder; the checks run in order, the first match wins, and an unmatched profile
 * gets the default owner.
 */
using System;
using Ion.Sdk.Ici.Data;

namespace Ion.Sdk.Ici.Communication.Standard.BaseTranslator
{
    public class FileOwnerDecoder
    {
        public static string GetFileOwnerFromProfile(string profile)
        {
            string outputFileOwner = ResourceTextDecoder.DecodeText("", 57779);
            // Upper-casing once here lets each comparison below ignore the caller's casing;
            // profile must not be null, or this call throws.
            string prof = profile.ToUpper(); 
            if (prof == ResourceTextDecoder.DecodeText("", 57527) || prof == ResourceTextDecoder.DecodeText("", 63504))
                return ResourceTextDecoder.DecodeText("", 63145);
            if (prof == ResourceTextDecoder.DecodeText("", 60428) || prof == ResourceTextDecoder.DecodeText("", 59341))
                return ResourceTextDecoder.DecodeText("", 63353);
            if (prof == ResourceTextDecoder.DecodeText("", 63337))
                return ResourceTextDecoder.DecodeText("", 57549);
            if (prof == ResourceTextDecoder.DecodeText("", 61104) || prof == ResourceTextDecoder.DecodeText("", 60438))
                return ResourceTextDecoder.DecodeText("", 58520);
            if (prof == ResourceTextDecoder.DecodeText("", 61058))
                return ResourceTextDecoder.DecodeText("", 63296);

            // Reached only when no profile check above matched.
            return outputFileOwner;

        }

    }
}
