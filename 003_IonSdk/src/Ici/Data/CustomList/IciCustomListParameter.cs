using System.Collections.Generic;

namespace Ion.Sdk.Ici.Data.CustomList
{
    internal class IciCustomListParameter
    {
        /// <summary>
        /// Each parameter id maps to one or more values.
        /// </summary>
        public int ParameterId { get; set; }

        /// <summary>
        /// Value (or values) as string
        /// </summary>
        public List<string> Values { get; set; }
    }
}
