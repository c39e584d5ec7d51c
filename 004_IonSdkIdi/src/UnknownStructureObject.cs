using Ion.Sdk.Ddr;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A structure object whose id the catalogue does not hold: it is read from projects and kept, not edited.
    /// </summary>
    public class UnknownStructureObject : StructureObject
    {
        internal UnknownStructureObject(int structureObjectId, Region region) : base(null, region)
        {
            BaseId = structureObjectId;
        }

        public override string Name { get; set; } = string.Empty;

        public override StructureObject Parent => ownerList?.Parent;

        public override bool IsValid => false;

        internal override bool IsModifiable => false;

        public override Task SetNameAsync(string name)
        {
            Name = name;
            return Task.CompletedTask;
        }

        public override Task SetParentAsync(StructureObject parent)
        {
            throw new UnmodifiableException();
        }
    }
}
