/*
 * Splits an integer into its set bits and uses them to find child regions. GetMaskValues yields
 * each set bit as a power-of-two mask, lowest first. GetChildRegions builds an "Id_mask" key from
 * each mask and returns the Ids of matching regions in the shared regions dictionary.
 */
namespace Ion.Sdk.Ddr.Extensions
{
    using System.Collections;
    using System.Collections.Generic;
    using Ion.Sdk.Ddr.Models.CommonModels;

    public static class MaskValueExtension
    {
        /// <summary>
        /// Goes through all 32 bits of the int, shifting the mask left once per bit. For example, 5
        /// yields 1 then 4, and zero yields nothing.
        /// </summary>
        public static IEnumerable<uint> GetMaskValues(this int value)
        {
            var bits = new BitArray(new[] { value });
            var count = bits.Length;
            uint mask = 1;
            if (bits[0])
            {
                yield return mask;
            }

            for (int indx = 1; indx < count; indx++)
            {
                mask = mask << 1;
                if (bits[indx])
                {
                    yield return mask;
                }
            }
        }

        public static IEnumerable<int> GetChildRegions(this SimpleRegionInfo simpleRegion)
        {
            var index = DataProvider.Default.GetRegionsDict();
            foreach (var mask in ((int)simpleRegion.ChildMask).GetMaskValues())
            {
                // A mask with no entry under its key is skipped silently.
                string key = $"{simpleRegion.Id}_{mask}";
                if (index.ContainsKey(key))
                {
                    yield return index[key].Id;
                }
            }
        }
    }
}
