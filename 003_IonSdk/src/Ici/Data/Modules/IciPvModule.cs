/*
 * Parameter whose generic value type is fixed to KeyValuesArray, extended with a region and a Guid
 * string.
 */
using System;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;

namespace Ion.Sdk.Ici.Data.Modules
{
    internal class IciPvModule : IciBaseParameterWithGenericValue
    {
        public string Guid { get; set; }

        public override IciBaseParameter Copy()
        {
            return new IciPvModule(this)
            {
                Guid = Guid
            };
        }

        /// <summary>
        /// The default id is -1, with an empty region and an empty Guid.
        /// </summary>
        public IciPvModule() : this(-1, new IciRegion(), "")
        {
        }

        public IciRegion InRegion { get; set; } = new IciRegion();

        public IciPvModule(int id, IciRegion inRegion, string guid = "")
            : base(id)
        {
            Type = GenericValueType.KeyValuesArray;

            InRegion = inRegion;
            Guid = guid;
        }
        internal IciPvModule(IciPvModule other)
            : base(other)
        {
            // The region is rebuilt through IciRegion's copy constructor, so the copy does not
            // share the source's region object.
            InRegion = new IciRegion(other.InRegion);
            Guid = other.Guid;
        }
    }
}
