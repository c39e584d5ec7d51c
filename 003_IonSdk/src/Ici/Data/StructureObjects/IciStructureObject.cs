using System.Collections.Generic;
using System.Linq;
using Ion.Sdk.Ddr;
using Ion.Sdk.Framework.Mapper;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.VintageGenObjects;

namespace Ion.Sdk.Ici.Data.StructureObjects
{
    /// <summary>
    /// A node of a project's structure tree with its parameters, tests, attached resources and children.
    /// </summary>
    internal class IciStructureObject : IciDataObject<IciStructureObject>
    {
        [Map(Source = "BaseId")]
        public int StructureObjectId { get; set; }

        public string Guid { get; set; }

        public string Name { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// The object holding this one in its Children; null for a root.
        /// </summary>
        [Map(Ignore = true)]
        public IciStructureObject Parent { get; set; }

        public List<IciStructureObject> Children { get; } = new List<IciStructureObject>();

        public List<IciBaseParameter> Parameters { get; } = new List<IciBaseParameter>();

        public List<IciTest> Tests { get; } = new List<IciTest>();

        public List<IciProjectResource> Resources { get; } = new List<IciProjectResource>();

        internal VintageStructureObjectData VintageData { get; set; } = new VintageStructureObjectData();

        public IciStructureObject()
        {
        }

        public IciStructureObject(int structureObjectId, string guid)
        {
            StructureObjectId = structureObjectId;
            Guid = guid;
        }

        /// <summary>
        /// The parameter that names this object according to the structure object's reference data; null when it
        /// defines none or the object does not hold it.
        /// </summary>
        internal IciBaseParameter GetNamingParameter()
        {
            var namingParameterInfo = DataDisplayInfos.StructureObjectInfoList.FirstOrDefault(a => a.Id == StructureObjectId)?.ObjectNamingParameterInfo;
            return namingParameterInfo == null ? null : Parameters.FirstOrDefault(a => a.ParameterId == namingParameterInfo.Id);
        }

        /// <summary>
        /// Deep copy; the copied children get the copy as their parent, and the copy keeps this object's parent.
        /// </summary>
        public override IciStructureObject Copy()
        {
            var copy = new IciStructureObject(StructureObjectId, Guid)
            {
                Name = Name,
                Comment = Comment,
                Parent = Parent,
                VintageData = new VintageStructureObjectData { LevelPossitionIndex = VintageData.LevelPossitionIndex },
            };

            copy.Children.AddRange(Children.Select(a => a.Copy()));
            copy.Children.ForEach(a => a.Parent = copy);
            copy.Parameters.AddRange(Parameters.Select(a => a.Copy()));
            copy.Tests.AddRange(Tests.Select(a => a.Copy()));
            copy.Resources.AddRange(Resources.Select(a => a.Copy()));
            return copy;
        }
    }
}
