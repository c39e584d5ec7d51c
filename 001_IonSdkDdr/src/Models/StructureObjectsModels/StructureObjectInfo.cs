namespace Ion.Sdk.Ddr.Models.StructureObjectsModels
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Ion.Sdk.Ddr.Models.Base;

    /// <summary>
    /// Structure object; refers to its parents and parameters by id. A naming parameter id of -1 means none.
    /// </summary>
    [DebuggerDisplay("StructureObjectInfo: Id = {Id}; Name = {Name}")]
    public class StructureObjectInfo : Model, ILargeModelToDict
    {
        public List<int> ParentIds { get; set; } = new List<int>();
        public List<int> ParameterIds { get; set; } = new List<int>();
        public List<int> SubParameterInfoIds { get; set; } = new List<int>();
        public int ObjectNamingParameterInfoId { get; set; } = -1;
        public List<StructureObjectParentInfo> ParentInfoList { get; set; } = new List<StructureObjectParentInfo>();
        public List<int> AreaGroupsIds { get; set; } = new List<int>();
        public bool IsObsolete { get; set; }
    }
}
