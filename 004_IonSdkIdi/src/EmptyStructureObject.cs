/*
 * Builds structure objects for a catalogue entry in a region, filling their parameters from those
 * parameter infos of the entry that are not obsolete and belong to the region. Create and
 * CreateAsync refuse an obsolete entry, while the nested Obsolete factories wrap any info they are
 * given and add no parameters. Validity and editing both follow the info's obsolete flag, and the
 * parent is read from the owner list the object sits in.
 */
using Ion.Sdk.Ddr;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// A structure object of the catalogue, with the parameters its info lists for the region.
    /// </summary>
    public class EmptyStructureObject : StructureObject
    {
        /// <summary>
        /// The field starts empty and the setter turns null into empty, so Name is never null.
        /// </summary>
        private string name = string.Empty;

        [Obsolete] private static IInfoRepository DataDisplayInfos => InfoRepository.Default;
        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        private EmptyStructureObject(IStructureObjectInfo info, Region region) : base(info, region)
        {
        }

        public override string Name
        {
            get => name;
            set => name = value ?? string.Empty;
        }

        /// <summary>
        /// With no owner list the object has no parent.
        /// </summary>
        public override StructureObject Parent => ownerList?.Parent;

        public override bool IsValid => !Info.IsObsolete;

        internal override bool IsModifiable => !Info.IsObsolete;

        public override Task SetNameAsync(string name)
        {
            Name = name;
            return Task.CompletedTask;
        }

        /// <summary>
        /// A non-null parent is handed this object through its AddChildAsync; null only takes the
        /// object out of its current owner list, if it has one.
        /// </summary>
        public override async Task SetParentAsync(StructureObject parent)
        {
            if (parent != null)
                await parent.AddChildAsync(this);
            else
                ownerList?.Remove(this);
        }

        /// <summary>
        /// A parameter info is kept only when it is not obsolete and one of its regions matches
        /// this object's region.
        /// </summary>
        private IEnumerable<IParameterInfo> ParameterInfos(IEnumerable<IParameterInfo> infos) =>
            infos.Where(a => !a.IsObsolete && Region.IsInRegion(a.SimpleRegionInfoList));

        public static EmptyStructureObject Create(int structureObjectId, Region region)
        {
            // First throws InvalidOperationException for an unknown id, the same exception type
            // the async path throws after its explicit null check.
            var info = DataDisplayInfos.StructureObjectInfoList.First(a => a.Id == structureObjectId);
            if (info.IsObsolete)
                throw new ObsoleteObjectException($"The structure object {structureObjectId} is obsolete.");

            var target = new EmptyStructureObject(info, region);
            target.parameters.AddRange(target.ParameterInfos(info.ParameterInfoList)
                .Select(a => StructureObjectParameter.Create(a, region, target)));
            return target;
        }

        public static async Task<EmptyStructureObject> CreateAsync(int structureObjectId, Region region)
        {
            var info = await DataDisplayInfosAsync.GetStructureObjectInfoById(structureObjectId);
            if (info == null)
                throw new InvalidOperationException($"The structure object {structureObjectId} is unknown.");
            if (info.IsObsolete)
                throw new ObsoleteObjectException($"The structure object {structureObjectId} is obsolete.");

            var target = new EmptyStructureObject(info, region);
            // Parameters are created one after another, awaited in the order of the info list.
            foreach (var parameterInfo in target.ParameterInfos(info.ParameterInfoList))
                target.parameters.Add(await StructureObjectParameter.CreateAsync(parameterInfo, region, target));
            return target;
        }

        /// <summary>
        /// Structure objects whose info is obsolete: they are read from projects and kept, not edited.
        /// </summary>
        public static class Obsolete
        {
            /// <summary>
            /// No obsolete check is made and no parameters are added, so the caller gets an empty
            /// shell around the given info.
            /// </summary>
            public static EmptyStructureObject Create(IStructureObjectInfo info, Region region)
            {
                return new EmptyStructureObject(info, region);
            }

            public static Task<EmptyStructureObject> CreateAsync(IStructureObjectInfo info, Region region)
            {
                return Task.FromResult(new EmptyStructureObject(info, region));
            }
        }
    }
}
