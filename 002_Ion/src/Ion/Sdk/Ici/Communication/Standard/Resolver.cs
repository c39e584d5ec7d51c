/*
 * Chooses the legacy loader for an instrument list: the digits after the "ANZ" prefix of the first
 * entry starting with "ANZ" select a loader type, and any other value makes Resolve throw.
 */
using Ion.Sdk.Ici.Communication.Standard.MI3102;
using Ion.Sdk.Ici.Communication.Standard.MI3108;
using Ion.Sdk.Ici.Communication.Standard.MI3309;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Ion.Sdk.Ici.Communication.Standard
{
    internal class Resolver
    {
        public static ILegacyInstrumentLoader Resolve(List<string> instList)
        {
            InstrumentInfo instInfo = new InstrumentInfo();
            string instNum = GetInstNum(instList);

            switch (instNum)
            {
                case "3309":
                    return new LegacyInstrumentLoader3309();
                case "MI3102":
                case "<unreadable-1>":
                case "<unreadable-2>":
                    return new LegacyInstrumentLoader3102();
                case "MI3108":
                case "<unreadable-3>":
                    return new LegacyInstrumentLoader3108();
                case "<unreadable-4>":
                    return new LegacyInstrumentLoader();
            }

            throw new InvalidOperationException();
        }
        private static string GetInstNum(List<string> instList)
        {
            // Only the first "ANZ" entry counts; non-digits are stripped, so "ANZ 3309 v2" gives
            // "33092". With no such entry the result is null, which no case matches.
            foreach (string inst in instList)
                if (inst.StartsWith("ANZ"))
                    return new string(inst.Substring(3, inst.Length - 3).Where(x => char.IsDigit(x)).ToArray());
            return null;
        }
    }
}
