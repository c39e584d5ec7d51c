/*
 * Wraps a structure object model. Its parameter and sub-parameter lists are built from id lists:
 * DataProvider fetches the StructureParameterInfo models, and BaseWrapper wraps each one as a
 * parameter info. The parent list is wrapped directly from the model with no lookup. All of this
 * is redone on each property read.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Ion.Sdk.Ddr.Models.LanguageTranslationModels;
using Ion.Sdk.Ddr.Models.StructureObjectsModels;
using Ddrw = Ion.Sdk.Ddr;

namespace Ion.Sdk.Ddr
{
    /// <summary>
    /// A wrapper for <see cref="Models.StructureObjectsModels.StructureObjectInfo"/>
    /// </summary>
    [DebuggerDisplay("StructureObjectInfo: Id = {Id}; Name = {Name}")]
    public class StructureObjectInfo : BaseTranslateWrapper<Models.StructureObjectsModels.StructureObjectInfo, ObjectStructureObjectsInfo>,
        IStructureObjectInfo
    {
        /// <inheritdoc />
        public IEnumerable<IStructureObjectParentInfo> ParentInfoList => BaseWrapper.Default.ConvertListToWrappedCompProp<Ddrw.StructureObjectParentInfo, Models.StructureObjectsModels.StructureObjectParentInfo>(this.BaseModel.ParentInfoList);

        /// <inheritdoc />
        public IEnumerable<IParameterInfo> ParameterInfoList => BaseWrapper.Default.ConvertListToWrappedParameterInfo<Models.StructureObjectsModels.StructureParameterInfo>(DataProvider.Default.GetListFromIds<Models.StructureObjectsModels.StructureParameterInfo>(this.BaseModel.ParameterIds));

        /// <inheritdoc />
        public IEnumerable<IParameterInfo> SubParameterInfoList => BaseWrapper.Default.ConvertListToWrappedParameterInfo<Models.StructureObjectsModels.StructureParameterInfo>(DataProvider.Default.GetListFromIds<Models.StructureObjectsModels.StructureParameterInfo>(this.BaseModel.SubParameterInfoIds));
        
        /// <inheritdoc />
        public bool IsObsolete => BaseModel.IsObsolete;

        /// <inheritdoc />
        public IParameterInfo ObjectNamingParameterInfo
        {
            // Resolves the naming parameter on each read, so a change to the stored id takes
            // effect at the next access.
            get
            {
                // The value -1 is the only id treated as "no naming parameter", and every other
                // value goes to the lookup below.
                if (this.BaseModel.ObjectNamingParameterInfoId == -1)
                {
                    // Callers must handle null here and not expect an empty wrapper.
                    return null;
                }

                // This lookup passes true as the flag, where the other lookups in this document
                // pass false. For example, a stored id of 42 becomes GetModel(42, true), and the
                // model it returns is then wrapped as a parameter info.
                return BaseWrapper.Default.ConvertToWrappedParameterInfo<Models.StructureObjectsModels.StructureParameterInfo>(DataProvider.Default.GetModel<Models.StructureObjectsModels.StructureParameterInfo>(this.BaseModel.ObjectNamingParameterInfoId, true));
            }
        }
    }
}
